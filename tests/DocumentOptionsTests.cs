/*
 * Checks how the document options change the page: the heading with the selected period, the
 * information line under it, and the coloring of values by status.
 */
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the document options: the heading, the information and the status colors.
    /// </summary>
    public class DocumentOptionsTests
    {
        private const string Section = "<Section type=\"TimeData\"><Table><Column cnlNum=\"101\" calcType=\"Val\" /></Table></Section>";

        /// <summary>
        /// 24 hours is a single day; for 48 hours the heading ends at 02/12, the last day inside
        /// the period, though the end time is 03/12 00:00. Month with 744 hours (31 days) names
        /// December, and without SelectPeriod the heading is shown alone.
        /// </summary>
        [Theory]
        [InlineData("<SelectPeriod>true</SelectPeriod><PeriodControl>DateRange</PeriodControl>", 24, "Report for 01/12/2026")]
        [InlineData("<SelectPeriod>true</SelectPeriod><PeriodControl>DateRange</PeriodControl>", 48, "Report from 01/12/2026 to 02/12/2026")]
        [InlineData("<SelectPeriod>true</SelectPeriod><PeriodControl>LocalizedDateTime</PeriodControl>", 24,
            "Report from 01/12/2026 00:00:00 to 02/12/2026 00:00:00")]
        [InlineData("<SelectPeriod>true</SelectPeriod><PeriodControl>Month</PeriodControl>", 744, "Report for December 2026")]
        [InlineData("<PeriodControl>Month</PeriodControl>", 24, "Report")]
        public void HeadingShowsSelectedPeriod(string inputOptions, int hours, string heading)
        {
            string html = Html(Config(Section, inputOptions,
                "<Heading>Report</Heading><HeadingVisible>true</HeadingVisible>"), hours: hours);

            Assert.Contains($"<h1 class=\"row-heading\">{heading}</h1>", html);
        }

        [Fact]
        public void InfoListsUserArchiveAndChannels()
        {
            // Channels 101 and 103 appear in the information as numbered names from Cnl.csv; the
            // generation time varies, so only its form is matched.
            string html = Html(Config(Section, documentOptions: "<Heading>R</Heading><HeadingVisible>true</HeadingVisible>"),
                cnlNums: "101, 103");

            Assert.Matches("<div class=\"row-info\">Generated: \\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d:\\d\\d \\(UTC\\+00:00\\)\\. " +
                "User: tester\\. Archive: Hourly archive\\.<br />Channels:<br />\\[101\\] Temperature<br />\\[103\\] Level</div>", html);
            // Without HeadingVisible the information line is not written either.
            Assert.DoesNotContain("row-info", Html(Config(Section, documentOptions: "<Heading>R</Heading>")));
        }

        [Fact]
        public void StatusColorMarksValuesOfOtherStatus()
        {
            // Two hourly points of channel 101 with status 2 instead of the default 1; the 01:00
            // row holds 11.
            string data = Points(101, 2, h => 10 + h, stat: 2);

            Assert.Contains("<td class=\"cell-data\" style=\"color:Red\">11.00</td>",
                Html(Config(Section, documentOptions: "<UseStatusColor>true</UseStatusColor>"), data));
            // Without UseStatusColor the same cell carries no style.
            Assert.Contains("<td class=\"cell-data\">11.00</td>", Html(Config(Section), data));
        }
    }
}
