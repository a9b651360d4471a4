/*
 * Holds the number patterns of one destination at one location of a profile, read from and written
 * to DbConn in the NumberPatternRecord layout. PATTERNSORT mirrors PATTERN after every read, add
 * and update. AddDefaultPattern appends one in-memory row marked ISDEFAULTPATTERN for the
 * destination's remaining numbers.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorNumberPatternDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_NUMBERPATTERN;
			}
		}

		private uint m_ProfileID = 0;
		public uint LocationID = 0;
		public uint DestinationID = 0;
		public LogDirectionType Direction = LogDirectionType.directionOut;

		public TalleNorNumberPatternDT(uint ProfileID, uint LocationID, uint DestinationID, LogDirectionType Direction) : base()
		{
			this.ProfileID = ProfileID;
			this.LocationID = LocationID;
			this.DestinationID = DestinationID;
			this.Direction = Direction;
			// Create the table columns
			this.Columns.Add("NEWRECORD", typeof(bool));
			this.Columns.Add("PATTERN", typeof(string));
			this.Columns.Add("PATTERNSORT", typeof(string));
			this.Columns.Add("ISPATTERN", typeof(bool));
			this.Columns.Add("DIRECTION", typeof(uint));
			// The destination key column is int while DestinationID is uint, so each write casts
			// it.
			this.Columns.Add("FK_DESTINATIONID", typeof(int));
			this.Columns.Add("FK_LOCATIONID", typeof(uint));
			// Rows read or added get false from this default; only AddDefaultPattern sets true.
			this.Columns.Add("ISDEFAULTPATTERN", typeof(bool)).DefaultValue = false;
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
			DbConn.ReadRecordRows<NumberPatternRecord>(this, DbConn.tallenor_openSortedByLocIDDestID(ProfileID, TABLEID, LocationID, DestinationID), TABLEID);
			foreach (DataRow dr in Rows)
			{
				dr["PATTERNSORT"] = dr["PATTERN"];
			}
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			// A new row starts as a non-pattern entry keyed to this direction, destination and
			// location.
			dr["ISPATTERN"] = false;
			dr["DIRECTION"] = (uint)Direction;
			dr["FK_DESTINATIONID"] = (int)DestinationID;
			dr["FK_LOCATIONID"] = LocationID;
			bool result = DbConn.AddRecordRow<NumberPatternRecord>(dr, DbHandle, TABLEID, ref ID);
			// Copied whatever the add returned, so the sort column matches PATTERN even after a
			// failed add.
			dr["PATTERNSORT"] = dr["PATTERN"];
			return result;
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			dr["PATTERNSORT"] = dr["PATTERN"];
			return DbConn.UpdateRecordRow<NumberPatternRecord>(dr, DbHandle, TABLEID);
		}

		/// <summary>
		/// adds the row that stands for all other numbers of the default destination (it is not stored)
		/// </summary>
		public bool AddDefaultPattern()
		{
			DataRow dr = NewRow();
			// The row gets ID 0 and NEWRECORD false and goes straight into Rows with no DbConn
			// call; ISPATTERN is true here, unlike in AddEmptyRecord.
			dr["ID"] = (uint)0;
			dr["NEWRECORD"] = false;
			dr["PATTERN"] = "";
			dr["PATTERNSORT"] = "";
			dr["ISPATTERN"] = true;
			dr["DIRECTION"] = (uint)Direction;
			dr["FK_DESTINATIONID"] = (int)DestinationID;
			dr["FK_LOCATIONID"] = LocationID;
			dr["ISDEFAULTPATTERN"] = true;
			Rows.Add(dr);
			return true;
		}
	}
}
