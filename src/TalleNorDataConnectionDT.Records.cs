/*
 * Reads rows as LocationDataRecord from TABLEID, opened sorted by location for ProfileID and
 * LocationID, and writes changed rows back the same way.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public partial class TalleNorDataConnectionDT
	{
		public override void ReadDatabaseTable()
		{
			DbConn.ReadRecordRows<LocationDataRecord>(this, DbConn.tallenor_openSortedByLocationID(ProfileID, TABLEID, LocationID), TABLEID);
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			return DbConn.UpdateRecordRow<LocationDataRecord>(dr, DbHandle, TABLEID);
		}
	}
}
