/*
 * Holds the network entries of one location in a profile, read from DbConn opened with that
 * location and written back in the LocationNetworkRecord layout.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorLocationNetworkDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_LOCNETWORK;
			}
		}

		private uint m_ProfileID = 0;
		public uint LocationID = 0;

		public TalleNorLocationNetworkDT(uint ProfileID, uint LocationID) : base()
		{
			this.ProfileID = ProfileID;
			this.LocationID = LocationID;
			// Create the table columns
			this.Columns.Add("NEWRECORD", typeof(bool));
			this.Columns.Add("MCC", typeof(ushort));
			this.Columns.Add("MNC", typeof(ushort));
			this.Columns.Add("NAME", typeof(string));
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
			DbConn.ReadRecordRows<LocationNetworkRecord>(this, DbConn.tallenor_openSortedByLocationID(ProfileID, TABLEID, LocationID), TABLEID);
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			// Only the location key is set, which ties the new record to this table's location;
			// MCC, MNC and NAME are not filled here.
			dr["FK_LOCATIONID"] = LocationID;
			return DbConn.AddRecordRow<LocationNetworkRecord>(dr, DbHandle, TABLEID, ref ID);
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			return DbConn.UpdateRecordRow<LocationNetworkRecord>(dr, DbHandle, TABLEID);
		}
	}
}
