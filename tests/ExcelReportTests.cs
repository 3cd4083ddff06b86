/*
 * Checks the XLSX output by opening the generated bytes with ClosedXML and reading cells, formulas
 * and sheets, and checks that the Excel style manager merges styles read from an XML file whatever
 * the current culture.
 */
using System.Globalization;
using ClosedXML.Excel;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Renderers;
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the XLSX report.
    /// </summary>
    public class ExcelReportTests
    {
        [Fact]
        public void XlsxReportStoresNumbersFormulasAndSheets()
        {
            // Six-hour steps over channel 102 with a named group of two columns, followed by a
            // DataData section that starts on a new page.
            string config = Config(TimeData("<TimeDetailing>Step</TimeDetailing><TimeStep>06:00:00</TimeStep>",
                "<ColumnGroup name=\"Group\"><Column name=\"Counter\" cnlNum=\"102\" calcType=\"Val\" calcSum=\"true\" />" +
                "<Column name=\"Diff\" cnlNum=\"102\" calcType=\"Diff\" /></ColumnGroup>") +
                "<Section type=\"DataData\"><SectionOptions><PrependPageBreak>true</PrependPageBreak></SectionOptions>" +
                "<Table><Column /><Row cnlNum=\"101\"><Cell calcType=\"LastVal\" /></Row></Table></Section>");
            using XLWorkbook workbook = new(new MemoryStream(Generate(config, DefaultData, OutputFormat.Xlsx)));
            IXLWorksheet sheet = workbook.Worksheet(1);

            // two header rows, then rows at 00, 06, 12, 18 and 24 h and the sum
            Assert.Equal("B1:C1", sheet.Cell("B1").MergedRange().RangeAddress.ToString());
            // B4 is the 06:00 row: 100 + 5 × 6 = 130, stored as a number rather than as text.
            Assert.Equal(XLDataType.Number, sheet.Cell("B4").DataType);
            Assert.Equal(130.0, sheet.Cell("B4").GetDouble());
            // The sum is a relative formula over the five rows above: 100 + 130 + 160 + 190 + 220
            // = 800.
            Assert.Equal("SUM(R[-5]C:R[-1]C)", sheet.Cell("B8").FormulaR1C1);
            Assert.Equal(800.0, sheet.Cell("B8").GetDouble());
            // The page break before the DataData section puts it on a second sheet, whose first
            // cell holds the last value of channel 101, 34.
            Assert.Equal(["Sheet 1", "Sheet 2"], workbook.Worksheets.Select(s => s.Name));
            Assert.Equal(34.0, workbook.Worksheet(2).Cell("A1").GetDouble());
        }

        [Fact]
        public void StyleSheetExtendsRepeatedStylesWhateverTheCulture()
        {
            string fileName = Path.GetTempFileName();
            CultureInfo culture = CultureInfo.CurrentCulture;

            try
            {
                // Two styles share the name cell-data; the second adds Bold without dropping the
                // size and italic of the first.
                File.WriteAllText(fileName, "<ExcelStyles><Styles>" +
                    "<Style><Name>cell-data</Name><Font><Size>10.5</Size><Italic>true</Italic></Font></Style>" +
                    "<Style><Name>cell-data</Name><Font><Bold>true</Bold></Font></Style></Styles></ExcelStyles>");
                // ru-RU writes decimals with a comma, so 10.5 is read correctly only if the loader
                // ignores the current culture.
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("ru-RU");
                ExcelStyleManager styleManager = new();
                styleManager.Load(fileName);
                using XLWorkbook workbook = new();
                IXLCell cell = workbook.AddWorksheet().Cell("A1");
                styleManager.SetStyle(cell, "cell-data");

                Assert.Equal(10.5, cell.Style.Font.FontSize);
                Assert.True(cell.Style.Font.Italic);
                Assert.True(cell.Style.Font.Bold);
            }
            finally
            {
                // Restores the culture so that later tests on the same thread are not affected.
                CultureInfo.CurrentCulture = culture;
                File.Delete(fileName);
            }
        }
    }
}
