/*
 * Checks how the report builder reads its call: the configuration file name and channel numbers
 * passed as custom arguments, the period, the archive code and the output format. Bad calls must
 * raise a ScadaException whose message, joined with any inner message, is compared word for word.
 */
using System.Text;
using Scada;
using Scada.Report;
using static ElasticReport.Tests.TestReport;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Tests the report arguments and the configuration they name.
    /// </summary>
    public class ArgumentsTests
    {
        /// <summary>
        /// A valid TimeData section with one value column of channel 101, so that in the refusal
        /// cases only the arguments can fail.
        /// </summary>
        private static readonly string ValColumn = Config(TimeData("", "<Column cnlNum=\"101\" calcType=\"Val\" />"));

        [Fact]
        public void CustomArgsNameConfigurationAndChannels()
        {
            // cnlIdx 1 is the second of the channel numbers, 101
            List<string[]> rows = Rows(Html(Config(TimeData("<TimeDetailing>Hour</TimeDetailing>",
                "<Column name=\"{CnlName}\" cnlIdx=\"1\" calcType=\"Val\" />")), cnlNums: "103, 101"));

            // {CnlName} resolves to the name of channel 101 from Cnl.csv, so the header reads
            // Temperature.
            Assert.Equal(["Date and time", "Temperature"], rows[0]);
            // rows[1] is 00:00, so rows[4] is 03:00, where channel 101 holds 10 + 3 = 13.
            Assert.Equal("13.00", rows[4][1]);
        }

        /// <summary>
        /// Each case breaks one argument: an empty file name, an end time one hour before the
        /// start, an archive code absent from Archive.csv, and a file never written to the View
        /// folder.
        /// </summary>
        [Theory]
        [InlineData("", 24, "", "Configuration file name must not be empty.")]
        [InlineData("Test.xml", -1, "", "Invalid report period.")]
        [InlineData("Test.xml", 24, "Minute", "Archive Minute not found.")]
        [InlineData("Missing.xml", 24, "", "Error loading report configuration. File Missing.xml not found.")]
        public void BadCallIsRefused(string configFileName, int hours, string archiveCode, string message)
        {
            ScadaException ex = Assert.Throws<ScadaException>(() => Generate(ValColumn, DefaultData,
                hours: hours, archiveCode: archiveCode, configFileName: configFileName));

            // A load failure wraps the file error, so the two messages are joined with a space
            // before comparing.
            Assert.Equal(message, ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message);
        }

        [Fact]
        public void InvalidDataOptionsNameTheSection()
        {
            // Step detailing without a TimeStep is invalid, and the section ID s1 is what the
            // outer message names.
            string config = Config("<Section type=\"TimeData\"><SectionOptions><ID>s1</ID></SectionOptions>" +
                "<DataOptions><TimeDetailing>Step</TimeDetailing></DataOptions><Table /></Section>");

            ScadaException ex = Assert.Throws<ScadaException>(() => Generate(config, DefaultData));

            Assert.Equal("Error building model of section s1", ex.Message);
            Assert.Equal("Invalid time step.", ex.InnerException.Message);
        }

        [Fact]
        public void DefaultFormatComesFromConfiguration()
        {
            string config = Config(TimeData("", "<Column cnlNum=\"101\" calcType=\"Val\" />"),
                "<DefaultFormat>Pdf</DefaultFormat><DefaultArchive>Day</DefaultArchive>");

            // Default takes Pdf from the configuration, while an explicit Html overrides it; the
            // empty data still gives a document.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Generate(config, "", OutputFormat.Default)));
            // TrimStart drops a byte order mark that the UTF-8 output may begin with.
            Assert.StartsWith("<!DOCTYPE html>", Encoding.UTF8.GetString(Generate(config, "", OutputFormat.Html)).TrimStart('\uFEFF'));
        }
    }
}
