/*
 * Checks the HTML page: the values of an hourly table, and the style sheet links and close button
 * that depend on the CSS path.
 */
using Scada.Report;
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the HTML report.
    /// </summary>
    public class HtmlReportTests
    {
        [Fact]
        public void HtmlReportHoldsComputedValues()
        {
            string html = Html(Config(TimeData("<TimeDetailing>Hour</TimeDetailing>",
                "<Column name=\"T\" cnlNum=\"101\" calcType=\"Val\" calcAvg=\"true\" />" +
                "<Column name=\"C\" cnlNum=\"102\" calcType=\"Diff\" />")));
            List<string[]> rows = Rows(html);

            // a header, 25 hourly rows from 00:00 to 24:00 and the average row
            Assert.Equal(27, rows.Count);
            // At 03:00 channel 101 holds 10 + 3 = 13 and channel 102 changed by 115 − 110 = 5.
            Assert.Equal(["01/12/2026 03:00:00", "13.00", "5.00"], rows[4]);
            // The average of 10 to 34 is 22; the Diff column has no total.
            Assert.Equal(["Average", "22.00", "&nbsp;"], rows[26]);
            // Without a CSS path the page links no style sheets and has no close button.
            Assert.DoesNotContain("<link", html);
            Assert.DoesNotContain("btnClose", html);
        }

        [Fact]
        public void CssPathLinksStyleSheetsAndShowsCloseButton()
        {
            string html = Html(Config(TimeData("", "<Column cnlNum=\"101\" calcType=\"Val\" />"),
                outputOptions: "<StyleSheet>Dark</StyleSheet>"), cssPath: "css/");

            // The default style sheet is linked as well as the chosen one, whose name is written
            // in lower case.
            Assert.Contains("<link href=\"css/html-style-default.css\" rel=\"stylesheet\" />", html);
            Assert.Contains("<link href=\"css/html-style-dark.css\" rel=\"stylesheet\" />", html);
            Assert.Contains(">Close</button>", html);
        }
    }
}
