/*
 * Holds the peak and weekend time settings of one location in a profile, read from DbConn with the
 * location as key and written back in the LocationPeaktimesRecord layout.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorPeakTimesDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_LOCPEAK;
			}
		}

		private uint m_ProfileID = 0;
		public uint LocationID = 0;

		public TalleNorPeakTimesDT(uint ProfileID, uint LocationID) : base()
		{
			this.ProfileID = ProfileID;
			this.LocationID = LocationID;
			// Create the table columns (times in seconds after midnight)
			this.Columns.Add("NEWRECORD", typeof(bool));
			// Thirteen uint columns: start and end pairs for MONTHU, FRI, SAT and SUN, the
			// weekend's start and end days and times, and the location key; a time of 07:30 is
			// stored as 27000.
			foreach (string name in new string[] { "MONTHUSTART", "MONTHUEND", "FRISTART", "FRIEND", "SATSTART", "SATEND",
				"SUNSTART", "SUNEND", "WEEKENDSTARTDAY", "WEEKENDSTART", "WEEKENDENDDAY", "WEEKENDEND", "FK_LOCATIONID" })
			{
				this.Columns.Add(name, typeof(uint));
			}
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
			DbConn.ReadRecordRows<LocationPeaktimesRecord>(this, DbConn.tallenor_openSortedByLocationID(ProfileID, TABLEID, LocationID), TABLEID);
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			// Only the location key is set, and every time column stays as NewRow gives it before
			// the add.
			dr["FK_LOCATIONID"] = LocationID;
			return DbConn.AddRecordRow<LocationPeaktimesRecord>(dr, DbHandle, TABLEID, ref ID);
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			return DbConn.UpdateRecordRow<LocationPeaktimesRecord>(dr, DbHandle, TABLEID);
		}
	}
}
