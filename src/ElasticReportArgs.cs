using Scada.Lang;
using Scada.Report;

namespace Scada.Web.Plugins.PlgElasticReport.Builder
{
    /// <summary>
    /// Represents the elastic report arguments.
    /// <para>Представляет аргументы эластичного отчёта.</para>
    /// </summary>
    public class ElasticReportArgs : ReportArgs
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ElasticReportArgs()
        {
            // The default instance leaves CnlNums null, whereas the copying constructor always
            // assigns the result of ParseRange.
            ConfigFileName = "";
            ArchiveCode = "";
            CnlNums = null;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ElasticReportArgs(ReportArgs reportArgs)
        {
            ArgumentNullException.ThrowIfNull(reportArgs, nameof(reportArgs));
            // The base fields are copied first because the elastic-specific values below are read
            // from CustomArgs.
            StartTime = reportArgs.StartTime;
            EndTime = reportArgs.EndTime;
            ArchiveCode = reportArgs.ArchiveCode;
            Format = reportArgs.Format;
            CustomArgs = reportArgs.CustomArgs;

            // A missing key yields an empty string, which Validate rejects for the configuration
            // file name.
            ConfigFileName = ScadaUtils.GetValueAsString(CustomArgs, "ConfigFileName", "");
            CnlNums = ScadaUtils.ParseRange(
                ScadaUtils.GetValueAsString(CustomArgs, "CnlNums", ""), true, true);
        }


        /// <summary>
        /// Gets the name of the report configuration file.
        /// </summary>
        public string ConfigFileName { get; init; }

        /// <summary>
        /// Gets the numbers of the channels.
        /// </summary>
        public IList<int> CnlNums { get; init; }


        /// <summary>
        /// Validates the report arguments.
        /// </summary>
        public override void Validate()
        {
            // The base checks run before the elastic-specific rule. The message is marked public,
            // like the other user-facing errors here.
            base.Validate();

            if (string.IsNullOrEmpty(ConfigFileName))
            {
                throw new ScadaException(Locale.IsRussian ?
                    "Имя файла конфигурации не может быть пустым." :
                    "Configuration file name must not be empty.")
                {
                    MessageIsPublic = true
                };
            }
        }
    }
}
