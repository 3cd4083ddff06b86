/*
 * Checks the DataData section, whose rows name channels and whose cells each compute one value
 * over the report period, such as the first or last value or their difference. Row groups add a
 * Sum row for the columns marked calcSum, and each test reads the HTML table back cell by cell.
 */
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the DataData section: configured rows and columns over the start and end slices.
    /// </summary>
    public class DataDataSectionTests
    {
        /// <summary>
        /// Makes a configuration of a DataData section with both headers visible.
        /// </summary>
        private static string DataData(string table) => Config(
            "<Section type=\"DataData\"><SectionOptions><ColumnHeadersVisible>true</ColumnHeadersVisible>" +
            $"<RowHeadersVisible>true</RowHeadersVisible></SectionOptions><Table>{table}</Table></Section>");

        [Fact]
        public void DataDataSectionCalculatesCellsAndGroupTotals()
        {
            // Over the default 24 hours channel 101 runs from 10 to 34 and channel 102 from 100 to
            // 100 + 5 × 24 = 220, which gives the first, last and changed values below.
            List<string[]> rows = Rows(Html(DataData(
                "<Column name=\"First\" calcSum=\"true\" /><Column name=\"Last\" calcSum=\"true\" />" +
                "<Column name=\"Change\" calcSum=\"true\" /><Column name=\"Note\" />" +
                "<RowGroup name=\"Group\" calcSum=\"true\">" +
                "<Row name=\"{CnlName} ({CnlNum})\" cnlNum=\"101\"><Cell calcType=\"FirstVal\" />" +
                "<Cell calcType=\"LastVal\" /><Cell calcType=\"Diff\" /><Cell calcType=\"Const\" value=\"#{CnlNum}\" /></Row>" +
                "<Row name=\"{CnlName}\" cnlNum=\"102\"><Cell calcType=\"FirstVal\" />" +
                "<Cell calcType=\"LastVal\" /><Cell calcType=\"Diff\" /><Cell calcType=\"Formula\" value=\"=1\" /></Row>" +
                "</RowGroup>")));

            // The corner cell above the row headers stays blank.
            Assert.Equal(["&nbsp;", "First", "Last", "Change", "Note"], rows[0]);
            Assert.Equal(["Group"], rows[1]);
            Assert.Equal(["Temperature (101)", "10.00", "34.00", "24.00", "#101"], rows[2]);
            // The HTML shows N/A for a formula cell instead of a computed value.
            Assert.Equal(["Counter", "100.00", "220.00", "120.00", "N/A"], rows[3]);
            // Sum adds the rows of the group: 10 + 100 = 110, 34 + 220 = 254 and 24 + 120 = 144;
            // Note has no calcSum and stays blank.
            Assert.Equal(["Sum", "110.00", "254.00", "144.00", "&nbsp;"], rows[4]);
        }

        [Fact]
        public void GroupsTotalTheirOwnRowsAndShortRowsSpan()
        {
            // Groups without names add no header row, so rows[1] is the row of channel 101 and
            // rows[3] that of channel 102.
            string html = Html(DataData(
                "<Column calcSum=\"true\" /><Column calcSum=\"true\" /><Column />" +
                "<RowGroup calcSum=\"true\"><Row cnlNum=\"101\" calcType=\"LastVal\"><Cell />" +
                "<Cell calcType=\"FirstVal\" /><Cell calcType=\"Const\" value=\"x\" /></Row></RowGroup>" +
                "<RowGroup calcSum=\"true\"><Row cnlNum=\"102\"><Cell calcType=\"LastVal\" /></Row></RowGroup>"));
            List<string[]> rows = Rows(html);

            // a cell without a calculation type takes its row's
            Assert.Equal(["&nbsp;", "34.00", "10.00", "x"], rows[1]);
            Assert.Equal(["Sum", "34.00", "10.00", "&nbsp;"], rows[2]);
            // the last cell of a short row spans the remaining columns; the totals restart
            Assert.Contains("<td class=\"cell-data\" colspan=\"3\">220.00</td>", html);
            // The second group sums only its own row: 220 in the first column and 0.00 in the
            // second, where its short row has no cell of its own.
            Assert.Equal(["Sum", "220.00", "0.00", "&nbsp;"], rows[4]);
        }
    }
}
