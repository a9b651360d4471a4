/*
 * Keeps the destination records of one profile, location and call direction as rows. Rows are read
 * from DbConn, and added or changed rows go back to it in the DestinationRecord layout.
 * ClearAllDefaultFlags resets ISDEFAULT on the rows already loaded.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorDestinationDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_DESTINATION;
			}
		}

		private uint m_ProfileID = 0;
		public uint LocationID = 0;
		/// <summary>
		/// Stored in the DIRECTION column as its uint value, and every new row takes it from here.
		/// </summary>
		public LogDirectionType Direction = LogDirectionType.directionOut;

		public TalleNorDestinationDT(uint ProfileID, uint LocationID, LogDirectionType Direction) : base()
		{
			this.ProfileID = ProfileID;
			this.LocationID = LocationID;
			this.Direction = Direction;
			// Create the table columns
			this.Columns.Add("NEWRECORD", typeof(bool));
			this.Columns.Add("NAME", typeof(string));
			// Two passes add the same eleven columns twice, once plain and once with the _HZ
			// suffix, e.g. VOICEPEAK and VOICEPEAK_HZ.
			foreach (string hz in new string[] { "", "_HZ" })
			{
				this.Columns.Add("INCREMENTFIRST" + hz, typeof(uint));
				this.Columns.Add("INCREMENTNEXT" + hz, typeof(uint));
				this.Columns.Add("VOICEPEAK" + hz, typeof(uint));
				this.Columns.Add("VOICEOFFPEAK" + hz, typeof(uint));
				this.Columns.Add("VOICEWEEKEND" + hz, typeof(uint));
				this.Columns.Add("WEEKENDENABLED" + hz, typeof(bool));
				this.Columns.Add("SMS" + hz, typeof(uint));
				this.Columns.Add("MMS" + hz, typeof(uint));
				this.Columns.Add("FIRSTMINUTEFREE" + hz, typeof(bool));
				this.Columns.Add("CHARGEDEDUCTINCL" + hz, typeof(bool));
				this.Columns.Add("USEINCLUDED" + hz, typeof(bool));
			}
			this.Columns.Add("DIRECTION", typeof(uint));
			this.Columns.Add("ISDEFAULT", typeof(bool));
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
			DbConn.ReadRecordRows<DestinationRecord>(this, DbConn.tallenor_openSortedByLocIDDirection(ProfileID, TABLEID, LocationID, (uint)Direction), TABLEID);
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			// Only the direction and location are set, which ties the new record to this table's
			// keys; the ID it gets comes back through ref ID.
			dr["DIRECTION"] = (uint)Direction;
			dr["FK_LOCATIONID"] = LocationID;
			return DbConn.AddRecordRow<DestinationRecord>(dr, DbHandle, TABLEID, ref ID);
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			return DbConn.UpdateRecordRow<DestinationRecord>(dr, DbHandle, TABLEID);
		}

		/// <summary>
		/// clears the IsDefault flag of all destinations (before another one becomes the default)
		/// </summary>
		public bool ClearAllDefaultFlags()
		{
			// Acts only on rows currently loaded, so ReadDatabaseTable should run first to reach
			// every destination; each row goes to UpdateRow, and the result is true in every case.
			foreach (DataRow dr in Rows)
			{
				dr["ISDEFAULT"] = false;
				UpdateRow(dr);
			}
			return true;
		}
	}
}
