using Scada.Data.Entities;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder;

/// <summary>
/// The context for building report model.
/// <para>Контекст для построения модели отчёта.</para>
/// </summary>
public class BuilderContext
{
    /// <summary>
    /// The report context.
    /// </summary>
    public IReportContext ReportContext { get; init; }
    /// <summary>
    /// The report configuration.
    /// </summary>
    public ReportConfig ReportConfig { get; init; }
    /// <summary>
    /// The report generation parameters.
    /// </summary>
    public ElasticReportArgs ReportArgs { get; init; }
    /// <summary>
    /// The parameters to control the behavior of the builder classes and its enumerators.
    /// </summary>
    public BuilderOptions BuilderOptions { get; init; }


    /// <summary>
    /// The archive.
    /// </summary>
    public Archive Archive { get; init; }
    /// <summary>
    /// The channels to read data from.
    /// </summary>
    public List<Cnl> Channels { get; init; }
    /// <summary>
    /// The localized phrase dictionary.
    /// </summary>
    public object Dictionary { get; init; }
}
