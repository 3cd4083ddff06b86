/*
 * Checks the TimeData section, where each row is a moment of the report period and each column
 * computes a value of a channel at that moment. The tests cover the ways rows are picked,
 * differences to the previous and next rows, the totals below the table, and column groups that
 * pass their settings to their columns. Results are read back from the HTML table.
 */
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the TimeData section: time rows, data columns.
    /// </summary>
    public class TimeDataSectionTests
    {
        /// <summary>
        /// Gets the time (HH:mm) and the first value of each data row.
        /// </summary>
        private static string TimesAndValues(string html) => string.Join("|", Rows(html)
            .Where(row => row[0].Length == 19)
            .Select(row => row[0][11..16] + " " + row[1]));

        [Fact]
        public void TimeDataSectionCalculatesColumnsAndTotals()
        {
            // Six-hour steps give rows at 0, 6, 12, 18 and 24 h, where channel 101 holds 10, 16,
            // 22, 28 and 34 and channel 102 holds 100, 130, 160, 190 and 220.
            List<string[]> rows = Rows(Html(Config(TimeData(
                "<TimeDetailing>Step</TimeDetailing><TimeStep>06:00:00</TimeStep>",
                "<Column name=\"Val\" cnlNum=\"101\" calcType=\"Val\" calcSum=\"true\" calcMin=\"true\" calcMax=\"true\" />" +
                "<Column name=\"Diff\" cnlNum=\"102\" calcType=\"Diff\" calcSum=\"true\" />" +
                "<Column name=\"Next\" cnlNum=\"102\" calcType=\"DiffNext\" />" +
                "<Column name=\"Const\" calcType=\"Const\" value=\"2.5\" calcSum=\"true\" />" +
                "<Column name=\"F\" calcType=\"Formula\" value=\"=RC[-1]*2\" />"))));

            // a header, rows at 00, 06, 12, 18 and 24 h, then Sum, Minimum and Maximum
            Assert.Equal(9, rows.Count);
            Assert.Equal(["Date and time", "Val", "Diff", "Next", "Const", "F"], rows[0]);
            // At 06:00 Diff is 130 − 100 and DiffNext 160 − 130; the constant is shown as written
            // and the formula as N/A.
            Assert.Equal(["01/12/2026 06:00:00", "16.00", "30.00", "30.00", "2.5", "N/A"], rows[2]);
            // Sum: 10 + 16 + 22 + 28 + 34 = 110, four differences of 30 = 120, and five constants
            // of 2.5 = 12.50.
            Assert.Equal(["Sum", "110.00", "120.00", "&nbsp;", "12.50", "&nbsp;"], rows[6]);
            Assert.Equal(["Minimum", "10.00", "&nbsp;", "&nbsp;", "&nbsp;", "&nbsp;"], rows[7]);
            // The maximum of channel 101 is its value at 24 h.
            Assert.Equal("34.00", rows[8][1]);
        }

        /// <summary>
        /// The points fall at 0, 6, 12, 18 and 24 h. All gives a row for each point; Step and Day
        /// give rows at fixed steps up to the period end, with a dash where the 48 h point is
        /// missing; Month gives only the start of the month; Exact gives the listed times; BeginEnd
        /// gives the start and end of the period.
        /// </summary>
        [Theory]
        [InlineData("All", "", 24, "00:00 0.00|06:00 6.00|12:00 12.00|18:00 18.00|00:00 24.00")]
        [InlineData("Step", "<TimeStep>12:00:00</TimeStep>", 24, "00:00 0.00|12:00 12.00|00:00 24.00")]
        [InlineData("Day", "", 48, "00:00 0.00|00:00 24.00|00:00 —")]
        [InlineData("Month", "", 48, "00:00 0.00")]
        [InlineData("Exact", "<ExactTimes>06:00,18:00</ExactTimes>", 24, "06:00 6.00|18:00 18.00")]
        [InlineData("BeginEnd", "", 12, "00:00 0.00|12:00 12.00")]
        public void TimeDetailingGivesRows(string detailing, string options, int hours, string expected)
        {
            // points every 6 hours, the value being the hour
            string html = Html(Config(TimeData($"<TimeDetailing>{detailing}</TimeDetailing>{options}",
                "<Column cnlNum=\"101\" calcType=\"Val\" />")), Points(101, 25, h => h % 6 == 0 ? h : null), hours);

            // Only rows whose first cell is a full date and time are kept, as HH:mm and the first
            // value.
            Assert.Equal(expected, TimesAndValues(html));
        }

        [Fact]
        public void DiffsAtEdgesAndSkippedBorderRows()
        {
            // Six-hourly differences of channel 102, each step adding 5 × 6 = 30.
            string Table(string skip) => Html(Config(TimeData(
                "<TimeDetailing>Step</TimeDetailing><TimeStep>06:00:00</TimeStep>" + skip,
                "<Column cnlNum=\"102\" calcType=\"Diff\" /><Column cnlNum=\"102\" calcType=\"DiffNext\" />")));

            // the first row has no previous value, the last no next value
            List<string[]> rows = Rows(Table(""));
            // The first row has no previous row, so Diff shows a dash.
            Assert.Equal(["01/12/2026 00:00:00", "—", "30.00"], rows[1]);
            Assert.Equal(["02/12/2026 00:00:00", "30.00", "—"], rows[5]);

            // skipped border rows still give the differences of the rows next to them
            rows = Rows(Table("<SkipFirst>true</SkipFirst><SkipLast>true</SkipLast>"));
            // A header and the rows at 6, 12 and 18 h.
            Assert.Equal(4, rows.Count);
            // The 06:00 Diff uses the skipped 00:00 row: 130 − 100 = 30.
            Assert.Equal(["01/12/2026 06:00:00", "30.00", "30.00"], rows[1]);
            // The 18:00 DiffNext uses the skipped 24 h row: 220 − 190 = 30.
            Assert.Equal(["01/12/2026 18:00:00", "30.00", "30.00"], rows[3]);
        }

        [Fact]
        public void TotalsSkipMissingAndUndefinedPoints()
        {
            // 10 at 0 h, none at 1 h, an undefined 99 at 2 h, 13 and 14 at 3 and 4 h
            string data = Points(101, 5, h => h is 1 or 2 ? null : 10 + h) + Points(101, 3, h => h == 2 ? 99 : null, 0);
            // Channel 101 has 10, 13 and 14 at 0, 3 and 4 h; at 2 h the point 99 has status 0, and
            // at 1 h there is no point. Four hours give rows 00:00 to 04:00, followed by Sum,
            // Average, Minimum and Maximum.
            List<string[]> rows = Rows(Html(Config(TimeData("<TimeDetailing>Hour</TimeDetailing>",
                "<Column cnlNum=\"101\" calcType=\"Val\" calcSum=\"true\" calcAvg=\"true\" calcMin=\"true\" calcMax=\"true\" />")),
                data, 4));

            // The 01:00 row has no point and the 02:00 row shows a dash for the status 0 point.
            Assert.Equal(["—", "—"], [rows[2][1], rows[3][1]]);
            // Only 10, 13 and 14 count: sum 37, average 37 / 3 = 12.33, minimum 10, maximum 14.
            Assert.Equal(["37.00", "12.33", "10.00", "14.00"], rows.Skip(6).Select(row => row[1]));
        }

        [Fact]
        public void NamedColumnGroupTakesTwoHeaderRowsAndLendsItsSettings()
        {
            // The group's cnlNum and calcType pass to its columns; Change overrides the
            // calculation type.
            string html = Html(Config(TimeData("<TimeDetailing>Hour</TimeDetailing>",
                "<Column name=\"T\" cnlNum=\"101\" calcType=\"Val\" />" +
                "<ColumnGroup name=\"Counter {CnlNum}\" cnlNum=\"102\" calcType=\"Val\">" +
                "<Column name=\"Value\" /><Column name=\"Change\" calcType=\"Diff\" /></ColumnGroup>")));
            List<string[]> rows = Rows(html);

            // The ungrouped column spans both header rows.
            Assert.Contains("<td class=\"cell-col-hdr\" rowspan=\"2\">T</td>", html);
            // {CnlNum} in the group name resolves to 102, and the name spans its two columns.
            Assert.Contains("<td class=\"cell-col-hdr\" colspan=\"2\">Counter 102</td>", html);
            Assert.Equal(["Value", "Change"], rows[1]);
            // At 01:00: 10 + 1 = 11, 100 + 5 = 105 and the change 105 − 100 = 5.
            Assert.Equal(["01/12/2026 01:00:00", "11.00", "105.00", "5.00"], rows[3]);
        }
    }
}
