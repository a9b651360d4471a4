/*
 * Loads the call log of one profile from the native database into a DataTable, one row per record,
 * and writes back edits of two fields. ReadDatabaseTable opens a cursor sorted by date from the
 * Period's start. It reads each record into one native buffer, takes the common part as
 * RecordTypeAll and the voice, SMS or data part from the lun offset, and fills the columns from
 * them. UpdateRecord fetches the stored record for a row's ID, changes its billing base and home
 * zone, and saves it through the handle it is given. ProfileID and Period both feed the cursor, so
 * they must be set before reading.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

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

        /// <summary>
        /// Starts as the current profile; the two-argument constructor overwrites it after the
        /// other constructors have run.
        /// </summary>
        private uint m_ProfileID = AppSettings.CurrentProfileID;
        public TalleNorPeriod Period = new TalleNorPeriod();

        public TalleNorCallLogDT()
            : base()
        {
            // Column types fix what later assignments must supply: ReadDatabaseTable casts enums
            // to uint for TYPE, DIRECTION and DATACONNECTION, and UpdateRecord unboxes
            // FK_BILLINGBASEID as uint and HOMEZONE as bool.
            base.Columns.Add("ISCALCULATED", typeof(bool));
            base.Columns.Add("FK_BILLINGBASEID", typeof(uint));
            base.Columns.Add("HOMEZONE", typeof(bool));
            base.Columns.Add("TYPE", typeof(uint));
            // Holds the UTC file time, in 100-nanosecond ticks, that ReadDatabaseTable computes
            // with ToFileTimeUtc.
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

        /// <summary>
        /// Returns false without touching ID, so no empty call log record is ever created.
        /// </summary>
        protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle)
        {
            return false;
        }

        // the records of the period (of the "All" period every record), newest first
        public override void ReadDatabaseTable()
        {
            TallenorDateTime.TallenorDateTimeType start = new TallenorDateTime.TallenorDateTimeType();
            // Stays -1, with every other field 0, when Period.Year is negative; otherwise the
            // period's start date is converted for the native call.
            start.year = -1;
            if (Period.Year >= 0)
            {
                start = DbConn.DateTimeType(Period.Start);
            }
            // Emptied first so the rows reflect only this read.
            Clear();
            IntPtr hdb = DbConn.tallenor_openSorted_CallLog(ProfileID, DbConn.SORTBY_DATETIME_DESC, (int)LogRecordType.logRecordAll, ref start, false, IntPtr.Zero);
            // One buffer large enough for a LogRecord is reused for every record and freed only
            // after the loop.
            IntPtr precord = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LogRecord)));
            // Points at the lun member inside that buffer, where the type-specific part of the
            // current record is read from.
            IntPtr plun = new IntPtr(precord.ToInt64() + Marshal.OffsetOf(typeof(LogRecord), "lun").ToInt64());
            // Reading stops at the first result other than ERROR_SUCCESS.
            while (DbConn.tallenor_getNextRecord(hdb, TABLEID, precord) == DbConn.ERROR_SUCCESS)
            {
                RecordTypeAll all = (RecordTypeAll)Marshal.PtrToStructure(precord, typeof(RecordTypeAll));
                DataRow dr = NewRow();
                // Every column first gets an empty string or a converted zero, e.g.
                // Convert.ChangeType(0, typeof(bool)) gives false, so columns a record type leaves
                // alone, such as PARTS on a voice call, hold no DBNull.
                foreach (DataColumn column in Columns)
                    dr[column] = (column.DataType == typeof(string)) ? (object)"" : Convert.ChangeType(0, column.DataType);
                dr["ID"] = all.id;
                dr["DATETIME"] = DbConn.DateTimeOf(all.datetime).ToFileTimeUtc();
                dr["TYPE"] = (uint)all.type;
                dr["COST"] = all.cost;
                dr["MCC"] = all.mcc;
                dr["MNC"] = all.mnc;
                dr["ROAMING"] = all.roaming;
                dr["HOMEZONE"] = all.homezone;
                dr["ISCALCULATED"] = all.isCalculated;
                dr["FK_BILLINGBASEID"] = all.fk_billingbaseID;
                // A zero number pointer yields an empty NUMBER.
                dr["NUMBER"] = (all.number == IntPtr.Zero) ? "" : Marshal.PtrToStringUni(all.number);
                IntPtr contact = IntPtr.Zero;
                if (all.type == LogRecordType.logRecordVoice)
                {
                    RecordTypeVoice voice = (RecordTypeVoice)Marshal.PtrToStructure(plun, typeof(RecordTypeVoice));
                    dr["DURATION"] = voice.duration;
                    dr["DURATIONBILLED"] = voice.durationBilled;
                    dr["DIRECTION"] = (uint)voice.direction;
                    dr["MISSED"] = voice.missed;
                    contact = voice.contact;
                }
                else if (all.type == LogRecordType.logRecordSms)
                {
                    RecordTypeSms sms = (RecordTypeSms)Marshal.PtrToStructure(plun, typeof(RecordTypeSms));
                    dr["PARTS"] = sms.parts;
                    dr["PARTSBILLED"] = sms.partsBilled;
                    dr["DIRECTION"] = (uint)sms.direction;
                    contact = sms.contact;
                }
                else if (all.type == LogRecordType.logRecordData)
                {
                    // Data records set no contact, so their WHO falls back to NUMBER.
                    RecordTypeData data = (RecordTypeData)Marshal.PtrToStructure(plun, typeof(RecordTypeData));
                    dr["DATACONNECTION"] = (uint)data.connection;
                    dr["DATADUR"] = data.duration;
                    dr["BYTESIN"] = data.bytesIn;
                    dr["BYTESOUT"] = data.bytesOut;
                    // BYTES is the sum of both directions, e.g. 1000 bytes in and 500 out store
                    // 1500.
                    dr["BYTES"] = data.bytesIn + data.bytesOut;
                    dr["BYTESBILLED"] = data.bytesBilled;
                }
                // the contact's name, else the number
                string who = Marshal.PtrToStringUni(contact);
                // PtrToStringUni returns null for a zero pointer, which is how records without a
                // contact reach the NUMBER fallback.
                dr["WHO"] = (who == null || who == "") ? dr["NUMBER"] : who;
                // WHOSORT receives the same value as WHO.
                dr["WHOSORT"] = dr["WHO"];
                Rows.Add(dr);
            }
            Marshal.FreeHGlobal(precord);
            // The cursor is closed with the same table ID it was read with.
            DbConn.tallenor_close(hdb, TABLEID);
        }

        // stores what the call details change, the destination and the home zone flag, into the stored record
        // (read and written whole in native memory: LogRecord's lun, marshalled as RecordTypeData, would not keep it)
        protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle)
        {
            IntPtr precord = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LogRecord)));
            // A separate handle for the profile is opened only to fetch the stored record; the
            // write below goes through DbHandle instead.
            IntPtr hdb = DbConn.tallenor_open(ProfileID, TABLEID);
            // The (uint) unboxing throws InvalidCastException unless the ID column holds a uint.
            bool success = (DbConn.tallenor_getRecordByID(hdb, TABLEID, precord, (uint)dr["ID"]) == DbConn.ERROR_SUCCESS);
            RecordTypeAll all = (RecordTypeAll)Marshal.PtrToStructure(precord, typeof(RecordTypeAll));
            all.fk_billingbaseID = (uint)dr["FK_BILLINGBASEID"];
            all.homezone = (bool)dr["HOMEZONE"];
            // false means nothing already in the buffer is freed before the changed structure is
            // written over it.
            Marshal.StructureToPtr(all, precord, false);
            // The && skips the update when the fetch failed, so false is returned without writing.
            success = success && (DbConn.tallenor_updateRecord(DbHandle, TABLEID, precord) == DbConn.ERROR_SUCCESS);
            // hdb is closed and the buffer freed whether or not the update succeeded.
            DbConn.tallenor_close(hdb, TABLEID);
            Marshal.FreeHGlobal(precord);
            return success;
        }
    }
}
