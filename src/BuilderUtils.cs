using ClosedXML.Excel;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;

namespace Scada.Web.Plugins.PlgElasticReport.Builder
{
    /// <summary>
    /// Provides common operations for the report plugin.
    /// <para>Предоставляет общие операции для модуля отчёта.</para>
    /// </summary>
    public static class BuilderUtils
    {
        /// <summary>
        /// Represents a key for the localization dictionary.
        /// </summary>
        public const string DictionaryKey = "Scada.Web.Plugins.PlgElasticReport.Builder";
        /// <summary>
        /// The default CSS path.
        /// </summary>
        public const string DefaultCssPath = "../../plugins/ElasticReport/css/";


        /// <summary>
        /// Converts the time step to a time interval corresponding to the step value.
        /// </summary>
        public static TimeSpan ToTimeSpan(this TimeStep timeStep)
        {
            // Month is a fixed 31 days, not the calendar length, so a February step still spans 31
            // days. Unknown enum values throw instead of returning a zero interval.
            return timeStep switch
            {
                TimeStep.Minute => TimeSpan.FromMinutes(1),
                TimeStep.Hour => TimeSpan.FromHours(1),
                TimeStep.Day => TimeSpan.FromDays(1),
                TimeStep.Month => TimeSpan.FromDays(31),
                _ => throw new ScadaException("Unknown time step."),
            };
        }

        /// <summary>
        /// Parses an Excel color from the specified string.
        /// </summary>
        public static XLColor ParseExcelColor(string s)
        {
            // Null or empty gives null so callers can skip setting a color. A leading '#' is read
            // as an HTML hex color, and anything else as a named color.
            return string.IsNullOrEmpty(s)
                ? null
                : s.StartsWith('#')
                    ? XLColor.FromHtml(s)
                    : XLColor.FromName(s);
        }
        
        /// <summary>
        /// Gets the default path to the template directory.
        /// </summary>
        public static string GetDefaultTemplateDir(string webAppDir)
        {
            // The result is rooted at the web app directory, under wwwroot.
            return Path.Combine(webAppDir, "wwwroot", "plugins", "ElasticReport", "templates");
        }
    }
}
