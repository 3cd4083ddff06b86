/*
 * Checks the PDF output by opening the generated bytes with PdfSharpCore and collecting the text
 * strings drawn on each page, and checks that the PDF style manager builds derived styles from an
 * XML file. A style sheet that cannot be loaded must surface as a ScadaException.
 */
using MigraDocCore.DocumentObjectModel;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Scada;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Renderers;
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the PDF report.
    /// </summary>
    public class PdfReportTests
    {
        /// <summary>
        /// An hourly table of channel 101 with an average, then a TimeTime section of channel 102
        /// with a column every six hours and a row per day, started on a new page.
        /// </summary>
        private static readonly string TwoSections = TimeData("<TimeDetailing>Hour</TimeDetailing>",
            "<Column name=\"T\" cnlNum=\"101\" calcType=\"Val\" calcAvg=\"true\" />") +
            "<Section type=\"TimeTime\"><SectionOptions><PrependPageBreak>true</PrependPageBreak></SectionOptions>" +
            "<DataOptions><ColumnStep>06:00:00</ColumnStep><RowStep>Day</RowStep></DataOptions>" +
            "<Table cnlNum=\"102\" calcType=\"Val\" /></Section>";

        /// <summary>
        /// Gets the strings that the content of the page shows.
        /// </summary>
        private static IEnumerable<string> Strings(CObject content) => content switch
        {
            CString s => [s.Value],
            CSequence sequence => Enumerable.Range(0, sequence.Count).SelectMany(i => Strings(sequence[i])),
            COperator op => Strings(op.Operands),
            _ => []
        };

        [Fact]
        public void PdfReportHoldsPagesAndValues()
        {
            // A 12-hour period gives hourly rows from 00:00 to 12:00.
            byte[] pdf = Generate(Config(TwoSections, documentOptions: "<Heading>PDF report</Heading>" +
                "<HeadingVisible>true</HeadingVisible>"), DefaultData, OutputFormat.Pdf, 12);
            using PdfDocument document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            List<string> page1 = Strings(ContentReader.ReadContent(document.Pages[0])).ToList();
            List<string> page2 = Strings(ContentReader.ReadContent(document.Pages[1])).ToList();

            // the hourly table and the TimeTime section fit each on its own page
            Assert.Equal(2, document.PageCount);
            // The heading is drawn word by word, after the page number.
            Assert.Equal(["PDF", "report"], page1[1..3]);
            // The page ends with the average of 10 to 22, which is 16.
            Assert.Equal(["Average", "16.00"], page1[^2..]);
            Assert.Equal("1", page1[0]);
            // The 06:00 column of the first day holds 100 + 5 × 6 = 130; the page number 2 comes
            // first.
            Assert.Contains("130.00", page2);
            Assert.Equal("2", page2[0]);
        }

        [Fact]
        public void TableWithoutHeadersKeepsItsColumns()
        {
            // A DataData section without visible headers: two cells giving the first and last
            // values of channel 101.
            string config = Config("<Section type=\"DataData\"><Table><Column /><Column />" +
                "<Row cnlNum=\"101\"><Cell calcType=\"FirstVal\" /><Cell calcType=\"LastVal\" /></Row></Table></Section>");
            using PdfDocument document = PdfReader.Open(new MemoryStream(Generate(config, DefaultData, OutputFormat.Pdf)),
                PdfDocumentOpenMode.Import);

            // Only the page number and the two values are drawn, so no header row or header column
            // was added.
            Assert.Equal(["1", "10.00", "34.00"], Strings(ContentReader.ReadContent(document.Pages[0])));
            // In HTML the table keeps exactly two default columns and no column for row names.
            Assert.Equal(2, Html(config).Split("<col class=\"col-default\">").Length - 1);
            Assert.DoesNotContain("col-name", Html(config));
        }

        [Fact]
        public void MissingStyleSheetIsReported()
        {
            ScadaException ex = Assert.Throws<ScadaException>(() => Generate(
                Config(TwoSections, outputOptions: "<StyleSheet>Missing</StyleSheet>"), DefaultData, OutputFormat.Pdf));

            // The file name in the message depends on the template folder, so only the start is
            // compared.
            Assert.StartsWith("Error loading PDF styles: File ", ex.Message);
        }

        [Fact]
        public void DerivedStyleKeepsItsOwnShading()
        {
            string fileName = Path.GetTempFileName();

            try
            {
                // row-total derives from row-header but sets its own shading; row-group derives
                // and sets none.
                File.WriteAllText(fileName, "<PdfStyles><Styles>" +
                    "<Style><Name>row-header</Name><ParagraphFormat><Shading>0xFF00C000</Shading></ParagraphFormat></Style>" +
                    "<Style><Name>row-total</Name><BaseStyle>row-header</BaseStyle>" +
                    "<ParagraphFormat><Shading>0xFF0000FF</Shading></ParagraphFormat></Style>" +
                    "<Style><Name>row-group</Name><BaseStyle>row-header</BaseStyle></Style></Styles></PdfStyles>");
                Document document = new();
                new PdfStyleManager().Load(fileName, document);

                // The derived style's own shading wins over the base one.
                Assert.Equal(0xFF0000FFu, document.Styles["row-total"].ParagraphFormat.Shading.Color.Argb);
                // Without its own shading row-group inherits the base color.
                Assert.Equal(0xFF00C000u, document.Styles["row-group"].ParagraphFormat.Shading.Color.Argb);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
