using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Scada.Lang;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder;

namespace ElasticReport.Tests
{
    /// <summary>
    /// Writes a storage folder for a test and generates reports from it, as the host does.
    /// </summary>
    internal static class TestReport
    {
        /// <summary>
        /// The start of the test data and of the default report period.
        /// </summary>
        public static readonly DateTime Start = new(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        static TestReport()
        {
            Locale.LoadDictionaries(Path.Combine(AppContext.BaseDirectory, "lang", "ElasticReport.en-GB.xml"));
        }

        /// <summary>
        /// Gets Data.csv lines of hourly points of the channel in the hourly archive, bit 1.
        /// A null value leaves the hour out.
        /// </summary>
        public static string Points(int cnlNum, int hours, Func<int, double?> getVal, int stat = 1)
        {
            StringBuilder sb = new();

            for (int h = 0; h < hours; h++)
            {
                if (getVal(h) is double val)
                {
                    sb.Append(CultureInfo.InvariantCulture, $"1,{cnlNum},{Start.AddHours(h):yyyy-MM-ddTHH:mm:ssZ},{val},{stat}")
                        .AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The default data: channel 101 is 10 + h, channel 102 a counter 100 + 5h, for 25 hours.
        /// </summary>
        public static string DefaultData => Points(101, 25, h => 10 + h) + Points(102, 25, h => 100 + 5 * h);

        /// <summary>
        /// Makes a report configuration of the sections.
        /// </summary>
        public static string Config(string sections, string inputOptions = "", string documentOptions = "",
            string outputOptions = "")
        {
            return "<ReportConfig><InputOptions>" + inputOptions + "</InputOptions>" +
                "<OutputOptions>" + outputOptions + "</OutputOptions>" +
                "<Document><DocumentOptions>" + documentOptions + "</DocumentOptions>" + sections +
                "</Document></ReportConfig>";
        }

        /// <summary>
        /// Makes a TimeData section.
        /// </summary>
        public static string TimeData(string dataOptions, string table) =>
            $"<Section type=\"TimeData\"><DataOptions>{dataOptions}</DataOptions><Table>{table}</Table></Section>";

        /// <summary>
        /// Writes the storage folder and creates the host's report context over it.
        /// </summary>
        private static ReportContext CreateContext(string dir, string config, string data, string cssPath)
        {
            Directory.CreateDirectory(Path.Combine(dir, "View"));
            File.WriteAllText(Path.Combine(dir, "View", "Test.xml"), config);
            File.WriteAllText(Path.Combine(dir, "Cnl.csv"), "CnlNum,Name\n101,Temperature\n102,Counter\n103,Level\n");
            File.WriteAllText(Path.Combine(dir, "Archive.csv"), "Code,Name,Bit\nHour,Hourly archive,1\nDay,Daily archive,2\n");
            File.WriteAllText(Path.Combine(dir, "Data.csv"), "ArchiveBit,CnlNum,Timestamp,Val,Stat\n" + data);

            return new ReportContext(dir)
            {
                Culture = CultureInfo.GetCultureInfo("en-GB"),
                Username = "tester",
                TemplateDir = BuilderUtils.GetDefaultTemplateDir(AppContext.BaseDirectory),
                CssPath = cssPath
            };
        }

        /// <summary>
        /// Generates the report through the builder, as the host calls it.
        /// </summary>
        public static byte[] Generate(string config, string data, OutputFormat format = OutputFormat.Html,
            int hours = 24, string cnlNums = "", string archiveCode = "", string configFileName = "Test.xml",
            string cssPath = "")
        {
            ReportArgs args = new()
            {
                StartTime = Start,
                EndTime = Start.AddHours(hours),
                ArchiveCode = archiveCode,
                Format = format,
                CustomArgs = new Dictionary<string, object>
                {
                    ["ConfigFileName"] = configFileName,
                    ["CnlNums"] = cnlNums
                }
            };

            string dir = Directory.CreateTempSubdirectory("elastic-report-").FullName;

            try
            {
                using MemoryStream stream = new();
                new ElasticReportBuilder(CreateContext(dir, config, data, cssPath)).Generate(args, stream);
                return stream.ToArray();
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Generates an HTML report and returns its page.
        /// </summary>
        public static string Html(string config, string data = null, int hours = 24, string cnlNums = "",
            string cssPath = "")
        {
            return Encoding.UTF8.GetString(Generate(config, data ?? DefaultData, OutputFormat.Html, hours, cnlNums,
                cssPath: cssPath));
        }

        /// <summary>
        /// Gets the texts of the table cells of an HTML report, a row each.
        /// </summary>
        public static List<string[]> Rows(string html)
        {
            return Regex.Matches(html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline)
                .Select(row => Regex.Matches(row.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline)
                    .Select(cell => cell.Groups[1].Value).ToArray())
                .ToList();
        }
    }
}
