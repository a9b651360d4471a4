/*
 * Holds data connection settings for one profile and location, stored under
 * DbConn.TABLEID_LOCDATA. The profile and location default to the current ones in AppSettings when
 * the table is created. The constructors chain, so every overload first adds all columns after the
 * base ID column.
 */
namespace tallenor
{
	using System;

	public partial class TalleNorDataConnectionDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_LOCDATA;
			}
		}

		private uint m_ProfileID = AppSettings.CurrentProfileID;
		public uint LocationID = AppSettings.CurrentLocationID;

		public TalleNorDataConnectionDT() : base()
		{
			// Create the table columns
			this.Columns.Add("NEWRECORD", System.Type.GetType("System.Boolean"));
			this.Columns.Add("NAME", System.Type.GetType("System.String"));
			this.Columns.Add("TYPE", System.Type.GetType("System.UInt32"));
			this.Columns.Add("INCREMENT", System.Type.GetType("System.UInt32"));
			this.Columns.Add("MONTH", System.Type.GetType("System.UInt32"));
			this.Columns.Add("DAYORSESSION", System.Type.GetType("System.UInt32"));
			this.Columns.Add("ISPERDAY", System.Type.GetType("System.Boolean"));
			this.Columns.Add("COSTPERINCREMENT", System.Type.GetType("System.UInt32"));
			this.Columns.Add("BILLINGBYTIME", System.Type.GetType("System.Boolean"));
			this.Columns.Add("INCLUDEDDATA", System.Type.GetType("System.UInt32"));
			this.Columns.Add("UNLIMITEDDATA", System.Type.GetType("System.Boolean"));
			this.Columns.Add("ISDEFAULT", System.Type.GetType("System.Boolean"));
			this.Columns.Add("FK_LOCATIONID", System.Type.GetType("System.UInt32"));
		}

		public TalleNorDataConnectionDT(uint LocationID) : this()
		{
			this.LocationID = LocationID;
		}

		/// <summary>
		/// The profile and location given here replace the AppSettings defaults, and ProfileID
		/// picks the database that TalleNorDataTable opens.
		/// </summary>
		public TalleNorDataConnectionDT(uint ProfileID, uint LocationID) : this(LocationID)
		{
			this.ProfileID = ProfileID;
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

		/// <summary>
		/// Always false, so AddEmptyRow on this table never adds a record and never raises
		/// ContentChanged.
		/// </summary>
		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			return false;
		}
	}
}
