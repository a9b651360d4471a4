namespace tallenor
{
    using System;
    using System.Windows.Forms;

    public partial class DbConn
    {
        private static TallenorDateTime.TallenorDateTimeType DateTimeType(DateTime date)
        {
            TallenorDateTime.TallenorDateTimeType dt = new TallenorDateTime.TallenorDateTimeType();
            dt.year = date.Year; dt.month = date.Month; dt.day = date.Day;
            dt.hour = date.Hour; dt.minute = date.Minute; dt.second = date.Second;
            return dt;
        }

        // Calculates the costs of the billing period of the current profile (from its billing day, as
        // TalleNorPeriod.DateDescription) and stores them; the profile is no longer dirty.
        public static PeriodRecord calculatePeriod(TalleNorPeriod period)
        {
            Cursor.Current = Cursors.WaitCursor;
            int billingDay = AppSettings.BillingDate;
            DateTime start = new DateTime(period.Year, period.Month, billingDay, 0, 0, 0);
            if (billingDay != 1)
                start = start.AddMonths(-1);
            TallenorDateTime.TallenorDateTimeType from = DateTimeType(start), to = DateTimeType(start.AddMonths(1).AddSeconds(-1));
            PeriodRecord pr = new PeriodRecord();
            CallRecord(IntPtr.Zero, TABLEID_PERIODVALUES, ref pr,
                       delegate(IntPtr hdb, int tableID, IntPtr precord) { return tallenor_calculatePeriod(AppSettings.CurrentProfileID, ref from, ref to, precord); });
            AppSettings.ReloadCallLog = true;
            AppSettings.RefreshMyBill = true;
            AppSettings.RefreshStatusDisplay = true;
            Cursor.Current = Cursors.Default;
            return pr;
        }

        // The stored values of a billing period, calculated first when they are missing or, with whenDirty, when
        // the profile is dirty.
        public static PeriodRecord readPeriod(TalleNorPeriod period, bool whenDirty)
        {
            PeriodRecord pr = new PeriodRecord();
            if ((whenDirty && AppSettings.CurrentProfileDirtyFlag) || !CallRecord(IntPtr.Zero, TABLEID_PERIODVALUES, ref pr,
                    delegate(IntPtr hdb, int tableID, IntPtr precord) { return tallenor_getPeriodByDate(AppSettings.CurrentProfileID, (uint)period.Month, (uint)period.Year, precord); }))
            {
                pr = calculatePeriod(period);
            }
            return pr;
        }
    }
}
