/*
 * Holds the holiday dates of one location in a profile as rows, read from and written to DbConn in
 * the LocationHolidayRecord layout, each date kept in HOLIDAY as a FILETIME number.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorHolidayDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_LOCHOLIDAY;
			}
		}

		private uint m_ProfileID = 0;
		public uint LocationID = 0;

		public TalleNorHolidayDT(uint ProfileID, uint LocationID) : base()
		{
			this.ProfileID = ProfileID;
			this.LocationID = LocationID;
			// Create the table columns
			this.Columns.Add("NEWRECORD", typeof(bool));
			this.Columns.Add("NAME", typeof(string));
			this.Columns.Add("HOLIDAY", typeof(long));
			this.Columns.Add("FK_LOCATIONID", typeof(uint));
		}

		public override uint ProfileID
		{
			get
			{
				return m_ProfileID;
			}
			set
			{
				m_ProfileID = value;
			}
		}

		public override void ReadDatabaseTable()
		{
			DbConn.ReadRecordRows<LocationHolidayRecord>(this, DbConn.tallenor_openSortedByLocationID(ProfileID, TABLEID, LocationID), TABLEID);
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			// today, kept as the date the form shows (FILETIME read as UTC)
			dr["HOLIDAY"] = new DateTime(DateTime.Today.Ticks).ToFileTimeUtc();
			dr["FK_LOCATIONID"] = LocationID;
			return DbConn.AddRecordRow<LocationHolidayRecord>(dr, DbHandle, TABLEID, ref ID);
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			return DbConn.UpdateRecordRow<LocationHolidayRecord>(dr, DbHandle, TABLEID);
		}
	}
}
