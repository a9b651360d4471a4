/*
 * Holds all location records of one profile, read from and written to DbConn in the LocationRecord
 * layout. It adds a STATUSSORT column derived from ISHOME on each read, successful add and update.
 */
namespace tallenor
{
	using System;
	using System.Data;

	public class TalleNorLocationDT : TalleNorDataTable
	{
		protected override int TABLEID
		{
			get
			{
				return DbConn.TABLEID_LOCATION;
			}
		}

		private uint m_ProfileID = 0;

		public TalleNorLocationDT(uint ProfileID) : base()
		{
			this.ProfileID = ProfileID;
			// Create the table columns
			this.Columns.Add("NEWRECORD", typeof(bool));
			this.Columns.Add("NAME", typeof(string));
			this.Columns.Add("STATUSSORT", typeof(string));
			this.Columns.Add("ISHOME", typeof(bool));
			this.Columns.Add("HOLIDAYISOFFPEAK", typeof(bool));
			this.Columns.Add("ALLCALLSFREE", typeof(bool));
			this.Columns.Add("PREFIX", typeof(string));
			this.Columns.Add("INTPREFIX", typeof(string));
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

		// the status column shows the home location
		private void SetStatusSort(DataRow dr)
		{
			// A row marked home gets the localized home text and any other row an empty string, so
			// sorting by this column sets the home location apart.
			dr["STATUSSORT"] = (bool)dr["ISHOME"] ? ResourcesUI.GetResourceString("FrmManageLocations.txtHome") : "";
		}

		public override void ReadDatabaseTable()
		{
			// No location key is passed here, so every location of the profile is loaded.
			DbConn.ReadRecordRows<LocationRecord>(this, DbConn.tallenor_open(ProfileID, TABLEID), TABLEID);
			foreach (DataRow dr in Rows)
			{
				SetStatusSort(dr);
			}
		}

		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
		{
			DataRow dr = NewRow();
			bool result = DbConn.AddRecordRow<LocationRecord>(dr, DbHandle, TABLEID, ref ID);
			if (result)
			{
				SetStatusSort(dr);
			}
			return result;
		}

		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
		{
			// Derived before saving, so the row's status follows an ISHOME change as soon as it is
			// written.
			SetStatusSort(dr);
			return DbConn.UpdateRecordRow<LocationRecord>(dr, DbHandle, TABLEID);
		}

		/// <summary>
		/// clears the IsHome flag of all locations (before another one becomes home)
		/// </summary>
		public bool ClearAllIsHomeFlags()
		{
			// Only loaded rows are reset, each one through UpdateRow; the result is true in every
			// case.
			foreach (DataRow dr in Rows)
			{
				dr["ISHOME"] = false;
				UpdateRow(dr);
			}
			return true;
		}
	}
}
