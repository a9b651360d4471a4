/*
 * Tests ValueFormatter, which turns stored integers (tariffs, costs, byte counts, seconds, file
 * times) into culture-dependent strings and parses some of them back. Each test runs its
 * assertions inside InCulture, which sets the thread culture and AppSettings.CurrencyDecimals, so
 * every expected string depends on the culture and decimal count given there. The assertions cover
 * exact round trips, unit changes at their boundaries, and a result of zero for unreadable input.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace tallenor.Tests
{
    public class ValueFormatterTests
    {
        /// <summary>
        /// The finally block puts back the saved culture even when act throws, but sets
        /// CurrencyDecimals to 4 rather than to its earlier value.
        /// </summary>
        static void InCulture(string culture, int currencyDecimals, Action act)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            AppSettings.CurrencyDecimals = currencyDecimals;
            try { act(); }
            finally { Thread.CurrentThread.CurrentCulture = old; AppSettings.CurrencyDecimals = 4; }
        }

        [Fact]
        public void TariffsRoundTripExactlyWithTheProfilesDecimalsAndTheCulturesSeparator()
        {
            InCulture("de-DE", 4, () =>
            {
                // With 4 decimals, 1900 stored units are 0.1900; "0,19" parses back to 1900
                // because the text is scaled by 10^4, not read digit for digit.
                Assert.Equal("0,1900", ValueFormatter.CostFormatTariff(1900));
                Assert.Equal(1900u, ValueFormatter.CostFormatTariffToValue("0,19"));
                // 0 and uint.MaxValue check both ends of the range survive formatting and parsing
                // unchanged.
                foreach (uint v in new uint[] { 0, 1, 1900, 123456789, uint.MaxValue })
                    Assert.Equal(v, ValueFormatter.CostFormatTariffToValue(ValueFormatter.CostFormatTariff(v)));
                Assert.Equal(0u, ValueFormatter.CostFormatTariffToValue(""));
                // 999999 × 10^4 = 9,999,990,000, above uint.MaxValue of 4,294,967,295, so the
                // parse yields 0, the same as empty text.
                Assert.Equal(0u, ValueFormatter.CostFormatTariffToValue("999999"));  // past uint: unreadable
                Assert.Equal(1.5f, ValueFormatter.ParseStringToFloat("1,5"));
                Assert.Equal(0u, ValueFormatter.ParseStringToUint("Unbegrenzt"));
                // 70000 is above ushort's maximum of 65535, so it reads as 0 like the non-numeric
                // text above.
                Assert.Equal((ushort)0, ValueFormatter.ParseStringToUshort("70000"));
            });
            InCulture("en-US", 2, () =>
            {
                // With 2 decimals the same scaling uses 10^2: 19 → "0.19" and "12.34" → 1234.
                Assert.Equal("0.19", ValueFormatter.CostFormatTariff(19));
                Assert.Equal(1234u, ValueFormatter.CostFormatTariffToValue("12.34"));
            });
        }

        [Fact]
        public void CostsShowTheDisplayDecimalsInTheCallLogColumnAsInMyBill()
        {
            InCulture("de-DE", 4, () =>
            {
                // Displayed costs show two decimals while tariffs keep four: 1900 → 0,19.
                Assert.Equal("0,19", ValueFormatter.CostFormatDisplay(1900u));
                Assert.Equal("0,19", ValueFormatter.CostFormatMyBill(1900u));
                // 12350 at 4 decimals is 1.2350, expected rounded to 1,24 and left-padded to width
                // 8.
                string cell = ValueFormatter.CostFormatDisplay(12350L, 8, null, ValueFormatter.format_enum.FORMAT_EMPTY);
                Assert.Equal("    1,24", cell);
            });
            // With zero decimals the stored value is shown whole.
            InCulture("en-US", 0, () => Assert.Equal("19", ValueFormatter.CostFormatDisplay(19u)));
        }

        [Fact]
        public void BytesAndDurationsChangeUnitAtTheirBoundaries()
        {
            InCulture("en-US", 4, () =>
            {
                Assert.Equal("1023 B", ValueFormatter.ByteFormat(1023, false));
                Assert.Equal("1.0 KB", ValueFormatter.ByteFormat(1024, false));
                // 1048575 bytes are 1023.999 KB, expected as 1023.9, so the tenth is cut, not
                // rounded; passing true drops the fraction.
                Assert.Equal("1023.9 KB", ValueFormatter.ByteFormat(1024 * 1024 - 1, false));
                Assert.Equal("1023 KB", ValueFormatter.ByteFormat(1024 * 1024 - 1, true));
                Assert.Equal("1.0 MB", ValueFormatter.ByteFormat(1024 * 1024, false));
                // 11 × 512 × 1024 = 5,767,168 bytes, exactly 5.5 MB.
                Assert.Equal("5.5 MB", ValueFormatter.ByteFormat(11 * 512 * 1024, false));
                Assert.Equal("5 MB", ValueFormatter.ByteFormat(11 * 512 * 1024, true));

                Assert.Equal("0:00:00", ValueFormatter.DateFormatDurationLong(0));
                // Durations are seconds: 3725 = 1 h 2 min 5 s; the short form leaves out hours
                // below 3600, and the minute form folds hours into minutes and keeps the sign.
                Assert.Equal("1:02:05", ValueFormatter.DateFormatDurationLong(3725));
                Assert.Equal("59:59", ValueFormatter.DateFormatDurationShortCullWhenPossible(3599));
                Assert.Equal("1:00:00", ValueFormatter.DateFormatDurationShortCullWhenPossible(3600));
                Assert.Equal("62:05", ValueFormatter.DateFormatDurationAsMin(3725));
                Assert.Equal("-1:05", ValueFormatter.DateFormatDurationAsMin(-65));
            });
        }

        [Fact]
        public void DatesFromFileTimesKeepTheirDayInTheCulturesOrder()
        {
            long call = new DateTime(2024, 3, 5, 14, 7, 9).ToFileTimeUtc();
            long periodEnd = new DateTime(2024, 3, 31, 23, 59, 59).ToFileTimeUtc();
            // A time today makes asDateOrHour show the hour instead of month and day.
            long today = new DateTime(DateTime.Today.Ticks).AddHours(9).ToFileTimeUtc();  // wall clock, as TalleNorPeriod makes it
            InCulture("en-US", 4, () =>
            {
                Assert.Equal("3/5/2024 2:07:09 PM", ValueFormatter.asFullDate(call));
                Assert.Equal("3/5", ValueFormatter.asDateOrHour(call));
                Assert.Equal("9:00 AM", ValueFormatter.asDateOrHour(today));
                Assert.Equal("March 5, 2024", ValueFormatter.asMonthnameDayYear(call));
                Assert.Equal("3/31/24", ValueFormatter.asDayMonthYearShortShortDate(periodEnd));
                Assert.Equal("Mar 2024", ValueFormatter.asMonthYearDate(3, 2024));
                Assert.Equal("Mar", ValueFormatter.MonthNameShort(3));
                Assert.Equal("March", ValueFormatter.MonthFullShort(3));
                Assert.Equal("20240305", ValueFormatter.asYearMonthDay(new DateTime(2024, 3, 5)));
            });
            InCulture("de-DE", 4, () =>
            {
                // de-DE puts the day before the month, with dots.
                Assert.Equal("05.03", ValueFormatter.asDateOrHour(call));
                Assert.Equal("5. März 2024", ValueFormatter.asMonthnameDayYear(call));
                Assert.Equal("31.03.24", ValueFormatter.asDayMonthYearShortShortDate(periodEnd));
            });
        }
    }
}
