namespace tallenor
{
    using System;
    using System.Windows.Forms;

    public partial class DbConn
    {
        // Calculates the costs of the billing period of the current profile and stores them; the profile is no
        // longer dirty.
        public static PeriodRecord calculatePeriod(TalleNorPeriod period)
        {
            Cursor.Current = Cursors.WaitCursor;
            DateTime start = period.Start;
            // The period ends one second before the same day of the next month: 15 Mar 00:00:00
            // gives 14 Apr 23:59:59. 31 Jan gives 27 Feb 23:59:59 in a common year, because
            // AddMonths clamps to 28 Feb.
            TallenorDateTime.TallenorDateTimeType from = DateTimeType(start), to = DateTimeType(start.AddMonths(1).AddSeconds(-1));
            PeriodRecord pr = new PeriodRecord();
            CallRecord(IntPtr.Zero, TABLEID_PERIODVALUES, ref pr,
                       delegate(IntPtr hdb, int tableID, IntPtr precord) { return tallenor_calculatePeriod(AppSettings.CurrentProfileID, ref from, ref to, precord); });
            // The stored results changed, so these views reload.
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
            // The dirty test comes first. When it holds, short-circuiting skips the stored read.
            if ((whenDirty && AppSettings.CurrentProfileDirtyFlag) || !CallRecord(IntPtr.Zero, TABLEID_PERIODVALUES, ref pr,
                    delegate(IntPtr hdb, int tableID, IntPtr precord) { return tallenor_getPeriodByDate(AppSettings.CurrentProfileID, (uint)period.Month, (uint)period.Year, precord); }))
            {
                pr = calculatePeriod(period);
            }
            return pr;
        }
    }
}
