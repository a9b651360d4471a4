using System;
using System.Data;

namespace tallenor
{
    /// <summary>
    /// Class for rollover datatable inherited from TalleNorDataTable
    /// </summary>
    public class TalleNorRolloverDT : TalleNorDataTable
    {
        /// <summary>
        /// Table ID 
        /// </summary>
        protected override int TABLEID
        {
            get { return DbConn.TABLEID_ROLLOVER; }
        }

        /// <summary>
        /// Defaults to the profile that is current when the table is created. The ProfileID
        /// constructor replaces it.
        /// </summary>
        uint m_ProfileID = AppSettings.CurrentProfileID;

        /// <summary>
        /// Constructor
        /// </summary>
        public TalleNorRolloverDT()
        {
            // define columns of datatable
            Columns.Add("NEWRECORD", typeof(bool));
            // Holds YEAR*100 + MONTH, computed by SetPeriodSort; never stored by this class.
            Columns.Add("PERIODSORT", typeof(long));
            Columns.Add("YEAR", typeof(uint));
            Columns.Add("MONTH", typeof(uint));
            Columns.Add("MANUALENTERED", typeof(bool));
            Columns.Add("VALUE", typeof(uint));
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ProfileID">ProfileID for this table</param>
        public TalleNorRolloverDT(uint ProfileID) : this()
        {
            this.ProfileID = ProfileID;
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
        /// clears all ManualEntered Flags in table 
        /// </summary>
        /// <returns></returns>
        public bool ClearAllManualenteredFlags()
        {
            int i;
            int rowsCount = RowCount;

            if (rowsCount > 0)
            {
                for (i = 0; i < rowsCount; i++)
                {
                    DataRow dr = Rows[i];
                    
                    if (dr != null) {
                        dr["MANUALENTERED"] = false;

                        // Written back row by row; returns true whatever UpdateRow does.
                        UpdateRow(dr);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// clears all Values in table 
        /// </summary>
        /// <returns></returns>
        public bool ClearAllValues()
        {
            int i;
            int rowsCount = RowCount;

            if (rowsCount > 0)
            {
                for (i = 0; i < rowsCount; i++)
                {
                    DataRow dr = Rows[i];

                    // Manually entered values are kept. Calling ClearAllManualenteredFlags first
                    // would let this clear every value. MANUALENTERED must hold a bool, since a
                    // DBNull value fails the cast.
                    if (dr != null && !(bool)dr["MANUALENTERED"])
                    {
                        dr["VALUE"] = 0;

                        UpdateRow(dr);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// the period as one number to sort by (yyyymm)
        /// </summary>
        private void SetPeriodSort(DataRow dr)
        {
            // The casts unbox, so YEAR and MONTH must hold uint. The result is computed in long.
            // Month 12 of year Y gives Y*100+12, which sorts before month 1 of Y+1 at Y*100+101.
            // This ordering holds only while MONTH stays within 1–12.
            dr["PERIODSORT"] = (long)(uint)dr["YEAR"] * 100 + (uint)dr["MONTH"];
        }

        /// <summary>
        /// reads the rollover values of the profile
        /// </summary>
        public override void ReadDatabaseTable()
        {
            DbConn.ReadRecordRows<RolloverRecord>(this, DbConn.tallenor_open(ProfileID, TABLEID), TABLEID);
            foreach (DataRow dr in Rows)
            {
                SetPeriodSort(dr);
            }
        }

        /// <summary>
        /// adds a new rollover value
        /// </summary>
        protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
        {
            DataRow dr = NewRow();
            bool result = DbConn.AddRecordRow<RolloverRecord>(dr, DbHandle, TABLEID, ref ID);
            if (result)
            {
                // Only after a successful add, because YEAR and MONTH are DBNull in a fresh row
                // and SetPeriodSort unboxes them.
                SetPeriodSort(dr);
            }
            return result;
        }

        /// <summary>
        /// stores the row
        /// </summary>
        protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
        {
            // Recomputed before storing, so the sort key follows an edited YEAR or MONTH.
            SetPeriodSort(dr);
            return DbConn.UpdateRecordRow<RolloverRecord>(dr, DbHandle, TABLEID);
        }
    } // TalleNorRolloverDT
}
