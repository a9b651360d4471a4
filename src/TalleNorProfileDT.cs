/*
 * Holds the profiles table: the constructor defines the columns, and rows are loaded and saved
 * through the generic DbConn record helpers typed with ProfileRecord. ReadDatabaseTable opens the
 * table for the current ProfileID and TABLEID. After each read, add and update, STATUSSORT is
 * recomputed from ISACTIVE. To make a new profile active, first call ClearAllIsActiveFlags, which
 * writes back every row with ISACTIVE false.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace tallenor
{
    /// <summary>
    /// Class for profile datatable inherited from TalleNorDataTable
    /// </summary>
    public class TalleNorProfileDT : TalleNorDataTable
    {
        /// <summary>
        /// Table ID 
        /// </summary>
        protected override int TABLEID
        {
            // Every DbConn call in this class passes this id to pick the profiles table.
            get { return DbConn.TABLEID_PROFILES; }
        }

        /// <summary>
        /// Starts at 0, and ReadDatabaseTable passes it to tallenor_open, so set it before reading
        /// if another id is needed.
        /// </summary>
        uint m_ProfileID = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public TalleNorProfileDT()
        {
            // define columns of datatable
            Columns.Add("NEWRECORD", typeof(bool));
            Columns.Add("NAME", typeof(string));
            // Derived column filled by SetStatusSort from ISACTIVE; any value set directly is
            // overwritten on the next read, add or update.
            Columns.Add("STATUSSORT", typeof(string));
            Columns.Add("IMSI", typeof(string));
            Columns.Add("CURRENCY", typeof(string));
            Columns.Add("DECIMALS", typeof(int));
            Columns.Add("BILLINGPERIODSTART", typeof(uint));
            Columns.Add("MONTHLYFEE", typeof(uint));
            Columns.Add("MINTURNOVER", typeof(uint));
            Columns.Add("REBATE", typeof(uint));
            Columns.Add("INCLUDEDVOICEANYTIME", typeof(uint));
            Columns.Add("INCLUDEDMINPEAK", typeof(uint));
            Columns.Add("INCLUDEDMINOFFPEAK", typeof(uint));
            Columns.Add("INCLUDEDMINWEEKEND", typeof(uint));
            Columns.Add("INCLUDEDMINMONTH", typeof(uint));
            Columns.Add("INCLUSIVESMS", typeof(uint));
            Columns.Add("INCLUSIVEMMS", typeof(uint));
            Columns.Add("INCLUSIVEDATAVOLUME", typeof(uint));
            Columns.Add("INCLUSIVEDATATIME", typeof(uint));
            Columns.Add("USEHOMEZONE", typeof(bool));
            Columns.Add("ISACTIVE", typeof(bool));
            Columns.Add("USEANYTIME", typeof(bool));
            Columns.Add("UNLIMITEDANYTIME", typeof(bool));
            Columns.Add("UNLIMITEDPEAK", typeof(bool));
            Columns.Add("UNLIMITEDOFFPEAK", typeof(bool));
            Columns.Add("UNLIMITEDWEEKEND", typeof(bool));
            Columns.Add("UNLIMITEDSMS", typeof(bool));
            Columns.Add("UNLIMITEDMMS", typeof(bool));
            Columns.Add("USEROLLOVER", typeof(bool));
            Columns.Add("UNLIMITEDDATAGPRS", typeof(bool));
            Columns.Add("DIRTYFLAG", typeof(bool));
        }

        /// <summary>
        /// Reads or Sets ProfileID
        /// </summary>
        public override uint ProfileID
        {
            get { return m_ProfileID; }
            set { m_ProfileID = value; }
        }

        /// <summary>
        /// clears all IsActive Flags in table (used before setting next active profile)
        /// </summary>
        /// <returns></returns>
        public bool ClearAllIsActiveFlags()
        {
            int i;
            // The row count is taken once, before any row is changed.
            int rowsCount = RowCount;

            if (rowsCount > 0)
            {
                for (i = 0; i < rowsCount; i++)
                {
                    DataRow dr = Rows[i];
                    
                    if (dr != null)
                    {
                        // Each row is changed and then written back on its own, so a row can
                        // already be saved before a later row is processed.
                        dr["ISACTIVE"] = false;

                        UpdateRow(dr);
                    }
                }
            }

            // The result is true whatever UpdateRow does and also when the table is empty.
            return true;
        }


        /// <summary>
        /// the status column shows the active profile (the one of the SIM in the phone)
        /// </summary>
        private void SetStatusSort(DataRow dr)
        {
            // ISACTIVE must hold a bool, because the cast does not accept DBNull; the active row
            // gets the localized "active" text and every other row gets an empty string.
            dr["STATUSSORT"] = (bool)dr["ISACTIVE"] ? ResourcesUI.GetResourceString("FrmManageProfiles.txtActive") : "";
        }

        /// <summary>
        /// reads all profiles
        /// </summary>
        public override void ReadDatabaseTable()
        {
            DbConn.ReadRecordRows<ProfileRecord>(this, DbConn.tallenor_open(ProfileID, TABLEID), TABLEID);
            // The status is filled after the rows are loaded.
            foreach (DataRow dr in Rows)
            {
                SetStatusSort(dr);
            }
        }

        /// <summary>
        /// adds a new profile (billing day 1)
        /// </summary>
        protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
        {
            DataRow dr = NewRow();
            // A new profile's billing period starts on day 1, and all other columns keep their
            // defaults.
            dr["BILLINGPERIODSTART"] = 1;
            bool result = DbConn.AddRecordRow<ProfileRecord>(dr, DbHandle, TABLEID, ref ID);
            // The status is set only when the add succeeds; on failure the row is left as it is.
            if (result)
            {
                SetStatusSort(dr);
            }
            return result;
        }

        /// <summary>
        /// stores the row
        /// </summary>
        protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
        {
            // The status is refreshed before storing, so after ClearAllIsActiveFlags every row
            // shows an empty status.
            SetStatusSort(dr);
            return DbConn.UpdateRecordRow<ProfileRecord>(dr, DbHandle, TABLEID);
        }
    } // TalleNorProfileDT
}
