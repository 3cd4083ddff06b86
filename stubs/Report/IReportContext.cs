// Stand-in for the host's library: what the host hands to a report builder.
using System.Globalization;
using Scada.Client;
using Scada.Data.Entities;

namespace Scada.Report
{
    /// <summary>
    /// Defines the context of report generation.
    /// </summary>
    public interface IReportContext
    {
        /// <summary>
        /// Gets the client of the SCADA server.
        /// </summary>
        ScadaClient ScadaClient { get; }

        /// <summary>
        /// Gets the configuration database.
        /// </summary>
        ConfigDatabase ConfigDatabase { get; }

        /// <summary>
        /// Gets the time zone of the report.
        /// </summary>
        TimeZoneInfo TimeZone { get; }

        /// <summary>
        /// Gets the culture of the report.
        /// </summary>
        CultureInfo Culture { get; }

        /// <summary>
        /// Gets the name of the user generating the report.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Gets the directory of the report templates.
        /// </summary>
        string TemplateDir { get; }

        /// <summary>
        /// Gets the path of the style sheets of HTML reports.
        /// </summary>
        string CssPath { get; }

        /// <summary>
        /// Converts the UTC time to the report time zone.
        /// </summary>
        DateTime ConvertTimeFromUtc(DateTime dateTime);

        /// <summary>
        /// Formats the UTC time in the report time zone, with its offset.
        /// </summary>
        string FormatDateTimeWithOffset(DateTime dateTime);

        /// <summary>
        /// Finds the archive by code, or by the default code if the code is empty.
        /// </summary>
        Archive FindArchive(string archiveCode, string defaultArchiveCode);

        /// <summary>
        /// Finds the channels by number.
        /// </summary>
        List<Cnl> FindChannels(IList<int> cnlNums);
    }
}
