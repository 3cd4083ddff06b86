namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder;

/// <summary>
/// The parameters to control the behavior of the builder classes and its enumerators.
/// <para>Параметры для управления поведением классов-строителей и их перечислителей.</para>
/// </summary>
public class BuilderOptions
{
    /// <summary>
    /// Gets a value indicating whether to format numbers in an invariant style.
    /// </summary>
    public bool InvariantNumbers { get; init; }
}
