/*
 * Turns generic report arguments into a finished report. Generate wraps the arguments, validates
 * them, downloads the configuration file they name from the server, settles the output format,
 * builds a document model and passes it to a renderer for that format, which writes into the
 * caller's stream. Format is instance state assigned inside Generate and read by GetBuilderOptions
 * and GetRenderer, so those two give meaningful results only after that assignment.
 */
using Scada.Lang;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder;
using Scada.Web.Plugins.PlgElasticReport.Builder.Renderers;

namespace Scada.Web.Plugins.PlgElasticReport.Builder
{
    /// <summary>
    /// Provides functionality to generate elastic reports.
    /// </summary>
    public class ElasticReportBuilder : ReportBuilder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ElasticReportBuilder(IReportContext reportContext) : base(reportContext)
        {
            // Default is a placeholder; Generate replaces it with the requested format or the
            // configuration's default.
            Format = OutputFormat.Default;
        }


        /// <summary>
        /// Gets the specified format of the report output file.
        /// </summary>
        public OutputFormat Format { get; protected set; }


        /// <summary>
        /// Loads and parses the report configuration.
        /// </summary>
        private ReportConfig LoadReportConfig(string configFileName)
        {
            try
            {
                using MemoryStream stream = new();

                // The file name is resolved against the root of the view folder on the server.
                Protocol.RelativePath configPath = new(
                    Protocol.TopFolder.View, Protocol.AppFolder.Root, configFileName);
                ReportContext.ScadaClient.DownloadFile(configPath, stream, true);

                // Downloading advanced the stream position, so it is rewound before parsing or
                // Load would read nothing.
                stream.Position = 0;
                ReportConfig reportConfig = new();
                reportConfig.Load(stream);
                return reportConfig;
            }
            catch (Exception ex)
            {
                // Any download or parse failure becomes one public message, with the original
                // exception kept as the inner one.
                throw new ScadaException(Locale.IsRussian ?
                    "Ошибка при загрузке конфигурации отчёта." :
                    "Error loading report configuration.", ex)
                {
                    MessageIsPublic = true
                };
            }
        }

        /// <summary>
        /// Gets the document builder options.
        /// </summary>
        protected BuilderOptions GetBuilderOptions()
        {
            // Invariant number text is requested only for Xlsx, which the Excel renderer then
            // parses with the invariant culture.
            return new BuilderOptions
            {
                InvariantNumbers = Format == OutputFormat.Xlsx
            };
        }

        /// <summary>
        /// Gets the report renderer for the current output format.
        /// </summary>
        protected IElasticReportRenderer GetRenderer()
        {
            // Default reaches this branch only when the configuration's default format is itself
            // Default, and it throws like any unsupported value.
            return Format switch
            {
                OutputFormat.Pdf => new ElasticPdfRenderer(ReportContext.TemplateDir),
                OutputFormat.Xlsx => new ElasticExcelRenderer(ReportContext.TemplateDir),
                OutputFormat.Html => new ElasticHtmlRenderer(ReportContext.CssPath),
                _ => throw new ScadaException(Locale.IsRussian ?
                    "Формат отчёта не поддерживается." :
                    "Report format is not supported.")
                    {
                        MessageIsPublic = true
                    },
            };
        }

        /// <summary>
        /// Generates the report to the specified stream.
        /// </summary>
        public override void Generate(ReportArgs args, Stream outStream)
        {
            // The ElasticReportArgs constructor rejects null and extracts ConfigFileName and
            // CnlNums from the custom arguments.
            Generate(new ElasticReportArgs(args), outStream);
        }

        /// <summary>
        /// Generates the report to the specified stream.
        /// </summary>
        public void Generate(ElasticReportArgs args, Stream outStream)
        {
            ArgumentNullException.ThrowIfNull(args, nameof(args));
            ArgumentNullException.ThrowIfNull(outStream, nameof(outStream));

            // Validating first means an empty configuration name fails before any download is
            // attempted.
            args.Validate();
            ReportConfig config = LoadReportConfig(args.ConfigFileName);
            // For example, requested Default with configured Pdf gives Pdf, while requested Xlsx
            // gives Xlsx whatever the configuration says.
            Format = args.Format == OutputFormat.Default ? config.InputOptions.DefaultFormat : args.Format;
            DocumentBuilder modelBuilder = new(ReportContext);
            Model.Document document = modelBuilder.Build(config, args, GetBuilderOptions());
            // Read after Build, which is where the model builder sets it.
            GenerateTime = modelBuilder.GenerateTime;
            GetRenderer().Render(document, config.OutputOptions, outStream);
        }
    }
}
