// Stand-in for the host's report context: the configuration and the server are a storage folder.
using System.Globalization;
using Scada.Client;
using Scada.Data.Entities;

namespace Scada.Report
{
    /// <summary>
    /// Represents the context of report generation over a storage folder.
    /// </summary>
    public class ReportContext : IReportContext
    {
        private readonly List<Archive> archives;


        /// <summary>
        /// Initializes a new instance of the class, reading Cnl.csv and Archive.csv of the folder.
        /// </summary>
        public ReportContext(string storageDir)
        {
            ScadaClient = new ScadaClient(storageDir);
            ConfigDatabase = new ConfigDatabase();

            foreach (string[] fields in ScadaClient.ReadTable("Cnl.csv", 2))
            {
                ConfigDatabase.CnlTable.AddItem(new Cnl { CnlNum = int.Parse(fields[0]), Name = fields[1] });
            }

            archives = ScadaClient.ReadTable("Archive.csv", 3)
                .Select(fields => new Archive { Code = fields[0], Name = fields[1], Bit = int.Parse(fields[2]) })
                .ToList();
        }


        public ScadaClient ScadaClient { get; }

        public ConfigDatabase ConfigDatabase { get; }

        public TimeZoneInfo TimeZone { get; init; } = TimeZoneInfo.Utc;

        public CultureInfo Culture { get; init; } = CultureInfo.InvariantCulture;

        public string Username { get; init; } = "";

        public string TemplateDir { get; init; } = "";

        public string CssPath { get; init; } = "";


        public DateTime ConvertTimeFromUtc(DateTime dateTime)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc), TimeZone);
        }

        public string FormatDateTimeWithOffset(DateTime dateTime)
        {
            TimeSpan offset = TimeZone.GetUtcOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc));
            return ConvertTimeFromUtc(dateTime).ToLocalizedString(Culture) +
                $" (UTC{(offset < TimeSpan.Zero ? "-" : "+")}{offset:hh\\:mm})";
        }

        public Archive FindArchive(string archiveCode, string defaultArchiveCode)
        {
            string code = archiveCode.FirstNonEmpty(defaultArchiveCode);
            return archives.FirstOrDefault(a => string.Equals(a.Code, code, StringComparison.OrdinalIgnoreCase)) ??
                throw new ScadaException($"Archive {code} not found.") { MessageIsPublic = true };
        }

        public List<Cnl> FindChannels(IList<int> cnlNums)
        {
            return cnlNums == null ? [] : cnlNums
                .Select(cnlNum => ConfigDatabase.CnlTable.GetItem(cnlNum) ?? new Cnl { CnlNum = cnlNum, Name = "" })
                .ToList();
        }
    }
}
