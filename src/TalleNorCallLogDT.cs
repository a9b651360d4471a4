using System;

namespace tallenor
{
    public class TalleNorCallLogDT : TalleNorDataTable
    {
        protected override int TABLEID
        {
            get
            {
                return DbConn.TABLEID_CALLLOG;
            }
        }

        private uint m_ProfileID = AppSettings.CurrentProfileID;
        public TalleNorPeriod Period = new TalleNorPeriod();

        public TalleNorCallLogDT()
            : base()
        {
            base.Columns.Add("ISCALCULATED", typeof(bool));
            base.Columns.Add("FK_BILLINGBASEID", typeof(uint));
            base.Columns.Add("HOMEZONE", typeof(bool));
            base.Columns.Add("TYPE", typeof(uint));
            base.Columns.Add("DATETIME", typeof(long));
            base.Columns.Add("TIMEZONE", typeof(short));

            //voice
            base.Columns.Add("DURATION", typeof(uint));
            base.Columns.Add("DURATIONBILLED", typeof(uint));
            base.Columns.Add("PARTS", typeof(uint));
            base.Columns.Add("PARTSBILLED", typeof(uint));

            //data
            base.Columns.Add("DATACONNECTION", typeof(uint));
            base.Columns.Add("DATADUR", typeof(uint));
            base.Columns.Add("DATADURBILLED", typeof(uint));
            base.Columns.Add("BYTESIN", typeof(uint));
            base.Columns.Add("BYTESOUT", typeof(uint));
            base.Columns.Add("BYTES", typeof(uint));
            base.Columns.Add("BYTESBILLED", typeof(uint));

            base.Columns.Add("APN", typeof(string));

            base.Columns.Add("NETWORKINTERFACE", typeof(string));

            base.Columns.Add("APPLICATION", typeof(string));

            //incoming calls
            base.Columns.Add("MISSED", typeof(bool));
            base.Columns.Add("DIRECTION", typeof(uint));

            base.Columns.Add("WHOSORT", typeof(string));
            base.Columns.Add("WHO", typeof(string));
            base.Columns.Add("NUMBER", typeof(string));

            base.Columns.Add("ROAMING", typeof(bool));

            //rate
            base.Columns.Add("COST", typeof(uint));

            //tmp
            base.Columns.Add("MCC", typeof(UInt16));
            base.Columns.Add("MNC", typeof(UInt16));
        }

        public TalleNorCallLogDT(TalleNorPeriod Period)
            : this()
        {
            this.Period = Period;
        }

        public TalleNorCallLogDT(uint ProfileID, TalleNorPeriod Period)
            : this(Period)
        {
            this.ProfileID = ProfileID;
        }

        //Properties
        public override uint ProfileID
        {
            get { return m_ProfileID; }
            set { m_ProfileID = value; }
        }

        protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
        {
            return false;
        }

        // Pending (throw-away until its issue makes it real)
        public override void ReadDatabaseTable() { throw new NotImplementedException(); }
        protected override bool UpdateRecord(System.Data.DataRow dr, IntPtr DbHandle) { throw new NotImplementedException(); }
    }
}
