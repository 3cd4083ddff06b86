namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a document element.
/// <para>Представляет элемент документа.</para>
/// </summary>
public abstract class Element
{
    /// <summary>
    /// The style name.
    /// </summary>
    public string Style { get; set; } = "";
}
