/*
 * Builds a report document model from a report configuration and the request arguments. Build
 * stamps the UTC generation time and resolves the archive and channels into a BuilderContext. It
 * optionally fills the heading and info text, then hands each section configuration to one of
 * three section builders according to its runtime type. GetInfo reads GenerateTime, so it relies
 * on Build setting it first. An exception from any section stops the build and is rethrown with
 * that section's ID.
 */
using Scada.Data.Entities;
using Scada.Lang;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using System.Text;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// Represents a builder of the document model.
    /// <para>Представляет построитель модели документа.</para>
    /// </summary>
    public class DocumentBuilder
    {
        private readonly IReportContext reportContext; // report building context
        /// <summary>
        /// Members such as HeadingFormat1 are looked up at runtime, so they are cast to string
        /// where string.Format needs a typed format argument.
        /// </summary>
        private readonly dynamic dict; // the localized dictionary


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DocumentBuilder(IReportContext reportContext)
        {
            this.reportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
            dict = Locale.GetDictionary(BuilderUtils.DictionaryKey);
            // Stays at MinValue until Build runs.
            GenerateTime = DateTime.MinValue;
        }


        /// <summary>
        /// Gets the report generation time.
        /// </summary>
        public DateTime GenerateTime { get; private set; }


        /// <summary>
        /// Gets the report heading.
        /// </summary>
        private string GetHeading(ReportConfig reportConfig, ElasticReportArgs reportArgs)
        {
            string heading = reportConfig.Document.DocumentOptions.Heading;

            string FormatHeading(string time1, string time2)
            {
                // If both formatted times are equal, the single-time format is used with the
                // heading and one time. Otherwise the range format gets both times.
                return time1 == time2
                    ? string.Format((string)dict.HeadingFormat1, heading, time1)
                    : string.Format((string)dict.HeadingFormat2, heading, time1, time2);
            }

            // The arguments hold UTC times, which are converted to the report's time zone before
            // formatting.
            var startDT = reportContext.ConvertTimeFromUtc(reportArgs.StartTime);
            var endDT = reportContext.ConvertTimeFromUtc(reportArgs.EndTime);

            // Date and month controls treat the end as exclusive, so one day is subtracted before
            // formatting. For example, a period from 1 March to 1 April becomes 31 March, and the
            // "Y" pattern gives the same month and year for both ends, so a single month is shown.
            // DateTime controls show the exact end. Other controls, or SelectPeriod being false,
            // return the plain heading.
            return reportConfig.InputOptions.SelectPeriod ?
                reportConfig.InputOptions.PeriodControl switch
                {
                    PeriodControl.LocalizedDate or PeriodControl.DateRange =>
                        FormatHeading(
                            ScadaUtils.ToLocalizedDateString(startDT, reportContext.Culture),
                            ScadaUtils.ToLocalizedDateString(endDT.AddDays(-1), reportContext.Culture)),
                    PeriodControl.LocalizedDateTime =>
                        FormatHeading(
                            ScadaUtils.ToLocalizedString(startDT, reportContext.Culture),
                            ScadaUtils.ToLocalizedString(endDT, reportContext.Culture)),
                    PeriodControl.Month or PeriodControl.MonthRange =>
                        FormatHeading(
                            startDT.ToString("Y", reportContext.Culture),
                            endDT.AddDays(-1).ToString("Y", reportContext.Culture)),
                    _ => heading,
                }
                : heading;
        }

        /// <summary>
        /// Gets the report information.
        /// </summary>
        private string GetInfo(Archive archive, List<Cnl> channels)
        {
            var sbInfo = new StringBuilder();

            // InfoFormat receives the generation time with its offset, the user name and the
            // archive name, in that order.
            sbInfo.AppendFormat(dict.InfoFormat, reportContext.FormatDateTimeWithOffset(GenerateTime),
                reportContext.Username, archive.Name);

            // The channel caption and list are added only when at least one channel was found.
            // Each channel goes on its own line as its number and name.
            if (channels != null && channels.Count > 0)
            {
                sbInfo.AppendLine().Append(dict.CnlCaption);

                foreach (Cnl cnl in channels)
                {
                    sbInfo.AppendLine().AppendFormat(CommonPhrases.EntityCaption, cnl.CnlNum, cnl.Name);
                }
            }

            return sbInfo.ToString();
        }

        /// <summary>
        /// Builds a document model.
        /// </summary>
        public Document Build(ReportConfig reportConfig, ElasticReportArgs reportArgs, BuilderOptions builderOptions)
        {
            ArgumentNullException.ThrowIfNull(reportConfig, nameof(reportConfig));
            ArgumentNullException.ThrowIfNull(reportArgs, nameof(reportArgs));
            ArgumentNullException.ThrowIfNull(builderOptions, nameof(builderOptions));

            // create a document model
            GenerateTime = DateTime.UtcNow;
            Document document = new Document();

            // prepare the building context
            BuilderContext builderContext = new BuilderContext
            {
                ReportContext = reportContext,
                ReportConfig = reportConfig,
                ReportArgs = reportArgs,
                BuilderOptions = builderOptions,
                Archive = reportContext.FindArchive(reportArgs.ArchiveCode, reportConfig.InputOptions.DefaultArchive),
                Channels = reportContext.FindChannels(reportArgs.CnlNums),
                Dictionary = dict
            };

            // build the document heading and information
            if (reportConfig.Document.DocumentOptions.HeadingVisible)
            {
                // Heading and Info are assigned only when the heading is visible. Otherwise they
                // keep the Document's defaults.
                document.Heading = GetHeading(reportConfig, reportArgs);
                document.Info = GetInfo(builderContext.Archive, builderContext.Channels);
            }

            // build the document sections
            TimeDataSectionBuilder timeDataSectionBuilder = new TimeDataSectionBuilder(builderContext);
            // The three builders are created once per Build call and reused for every section, all
            // sharing the same builderContext.
            TimeTimeSectionBuilder timeTimeSectionBuilder = new TimeTimeSectionBuilder(builderContext);
            DataDataSectionBuilder dataDataSectionBuilder = new DataDataSectionBuilder(builderContext);

            foreach (SectionConfig sectionConfig in reportConfig.Document.Sections)
            {
                try
                {
                    Section reportSection = null;

                    // A configuration of any other type leaves reportSection null, and the section
                    // is skipped.
                    if (sectionConfig is TimeDataSectionConfig timeDataSectionConfig)
                    {
                        reportSection = timeDataSectionBuilder.Build(timeDataSectionConfig);
                    }
                    else if (sectionConfig is TimeTimeSectionConfig timeTimeSectionConfig)
                    {
                        reportSection = timeTimeSectionBuilder.Build(timeTimeSectionConfig);
                    }
                    else if (sectionConfig is DataDataSectionConfig dataDataSectionConfig)
                    {
                        reportSection = dataDataSectionBuilder.Build(dataDataSectionConfig);
                    }

                    if (reportSection != null)
                        document.Sections.Add(reportSection);
                }
                catch (Exception ex)
                {
                    // The original exception is kept as the inner exception. Sections after the
                    // failing one are not built.
                    throw new ScadaException(string.Format(Locale.IsRussian ?
                        "Ошибка при построении модели секции {0}" :
                        "Error building model of section {0}", sectionConfig.BaseSectionOptions.ID), ex);
                }
            }

            // Sections appear in the order of their configurations, minus any skipped ones.
            return document;
        }
    }
}
