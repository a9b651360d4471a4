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
            get { return DbConn.TABLEID_PROFILES; }
        }

        uint m_ProfileID = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public TalleNorProfileDT()
        {
            // define columns of datatable
            Columns.Add("NEWRECORD", typeof(bool));
            Columns.Add("NAME", typeof(string));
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
            int rowsCount = RowCount;

            if (rowsCount > 0)
            {
                for (i = 0; i < rowsCount; i++)
                {
                    DataRow dr = Rows[i];
                    
                    if (dr != null)
                    {
                        dr["ISACTIVE"] = false;

                        UpdateRow(dr);
                    }
                }
            }

            return true;
        }


        // Pending (throw-away until its issue makes it real)
        public override void ReadDatabaseTable() { throw new NotImplementedException(); }
        protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle) { throw new NotImplementedException(); }
        protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle) { throw new NotImplementedException(); }
    } // TalleNorProfileDT
}
