// The start: a console program doing the host's part. It generates a report of a storage folder.
// Usage: STORAGE CONFIG START END FORMAT OUT [ARCHIVE] [CNL_NUMS]
using System.Globalization;
using Scada;
using Scada.Lang;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder;

// Six positional arguments are required. ARCHIVE and CNL_NUMS are optional and become empty
// strings when they are absent.
if (args.Length < 6)
{
    Console.WriteLine("Usage: STORAGE CONFIG START END FORMAT OUT [ARCHIVE] [CNL_NUMS]");
    // Exit codes: 2 for a usage error, 1 for a ScadaException, 0 for success.
    return 2;
}

try
{
    string baseDir = AppContext.BaseDirectory;
    // The dictionary path is built from the executable's folder, not the working directory.
    Locale.LoadDictionaries(Path.Combine(baseDir, "lang", "ElasticReport.en-GB.xml"));

    // The constructor reads Cnl.csv and Archive.csv from the storage folder in args[0].
    ReportContext reportContext = new(args[0])
    {
        TimeZone = TimeZoneInfo.Utc,
        Culture = CultureInfo.GetCultureInfo("en-GB"),
        Username = Environment.UserName,
        TemplateDir = BuilderUtils.GetDefaultTemplateDir(baseDir),
        CssPath = Path.Combine(baseDir, "wwwroot", "plugins", "ElasticReport", "css") + "/"
    };

    // Format is parsed case-insensitively, so "pdf" works. Bad times or formats throw exceptions
    // other than ScadaException, which the catch below does not handle.
    ReportArgs reportArgs = new()
    {
        StartTime = ParseUtc(args[2]),
        EndTime = ParseUtc(args[3]),
        Format = Enum.Parse<OutputFormat>(args[4], true),
        ArchiveCode = args.Length > 6 ? args[6] : "",
        CustomArgs = new Dictionary<string, object>
        {
            ["ConfigFileName"] = args[1],
            ["CnlNums"] = args.Length > 7 ? args[7] : ""
        }
    };

    using MemoryStream stream = new();
    // The whole report is built in memory first. The output file is written only after generation
    // succeeds.
    new ElasticReportBuilder(reportContext).Generate(reportArgs, stream);
    File.WriteAllBytes(args[5], stream.ToArray());
    Console.WriteLine("Report written to " + args[5]);
    return 0;
}
catch (ScadaException ex)
{
    // The inner exception's message is appended when there is one.
    Console.Error.WriteLine(ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message);
    return 1;
}

// A time without an offset is taken as UTC. A time with an offset is converted to UTC, so the
// result always has Kind Utc.
static DateTime ParseUtc(string s)
{
    return DateTime.Parse(s, CultureInfo.InvariantCulture,
        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
}
