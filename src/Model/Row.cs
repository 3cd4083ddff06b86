using System.Collections.Generic;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a table row.
/// <para>Представляет строку таблицы.</para>
/// </summary>
public class Row : Element
{
    /// <summary>
    /// The cells.
    /// </summary>
    public List<Cell> Cells { get; } = [];
    /// <summary>
    /// Gets or sets a value indicating whether the row is a header.
    /// </summary>
    public bool IsHeader { get; set; }
}
