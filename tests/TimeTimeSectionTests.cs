using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the TimeTime section: one channel, time in rows and in columns.
    /// </summary>
    public class TimeTimeSectionTests
    {
        /// <summary>
        /// Makes a configuration of a TimeTime section over days of 6 hour columns.
        /// </summary>
        private static string TimeTime(string table) => Config(
            "<Section type=\"TimeTime\"><DataOptions><RowStep>Day</RowStep><ColumnStep>06:00:00</ColumnStep>" +
            $"</DataOptions><Table {table} /></Section>");

        [Fact]
        public void TimeTimeSectionHoldsValuesAndTotals()
        {
            List<string[]> rows = Rows(Html(TimeTime("cnlNum=\"101\" calcType=\"Val\" calcSum=\"true\" calcAvg=\"true\"")));

            Assert.Equal(["Date", "+00:00", "+06:00", "+12:00", "+18:00", "Sum", "Average"], rows[0]);
            Assert.Equal(["01/12/2026", "10.00", "16.00", "22.00", "28.00", "76.00", "19.00"], rows[1]);
            // the last row starts at the end of the period, so only its first cell is displayed
            Assert.Equal(["02/12/2026", "34.00", "&nbsp;", "&nbsp;", "&nbsp;", "34.00", "34.00"], rows[2]);
            Assert.Equal(["Sum", "44.00", "16.00", "22.00", "28.00", "&nbsp;", "&nbsp;"], rows[3]);
            Assert.Equal(["Average", "22.00", "16.00"], rows[4][..3]);
        }

        [Fact]
        public void DiffLooksBackAndDiffNextAhead()
        {
            // the counter, 5 an hour, taken by its index in the channel list
            List<string[]> diff = Rows(Html(TimeTime("cnlIdx=\"0\" calcType=\"Diff\""), cnlNums: "102"));
            List<string[]> diffNext = Rows(Html(TimeTime("cnlIdx=\"0\" calcType=\"DiffNext\""), cnlNums: "102"));

            Assert.Equal(["—", "30.00", "30.00", "30.00"], diff[1][1..]);
            Assert.Equal("30.00", diff[2][1]);
            Assert.Equal(["30.00", "30.00", "30.00", "30.00"], diffNext[1][1..]);
            Assert.Equal("—", diffNext[2][1]);
        }
    }
}
