namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a table cell.
/// <para>Представляет ячейку таблицы.</para>
/// </summary>
public class Cell : Element
{
    /// <summary>
    /// Identifies that the cell contains numbers.
    /// </summary>
    public bool IsNumber { get; set; }
    /// <summary>
    /// The text.
    /// </summary>
    public string Text { get; set; } = "";
    /// <summary>
    /// The formula.
    /// </summary>
    public string Formula { get; set; } = "";
    /// <summary>
    /// The column span.
    /// </summary>
    public int ColSpan { get; set; } = 1;
    /// <summary>
    /// The row span.
    /// </summary>
    public int RowSpan { get; set; } = 1;
    /// <summary>
    /// The column index in the table.
    /// </summary>
    public int Index { get; set; } = -1;
    /// <summary>
    /// The text color.
    /// </summary>
    public string ForeColor { get; set; } = "";

}
