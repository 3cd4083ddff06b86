namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a report.
/// <para>Представляет документ.</para>
/// </summary>
public class Document
{
    /// <summary>
    /// The heading.
    /// </summary>
    public string Heading { get; set; } = "";
    /// <summary>
    /// The report info.
    /// </summary>
    public string Info { get; set; } = "";
    /// <summary>
    /// The document sections.
    /// </summary>
    public List<Section> Sections { get; } = [];
}
