namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a table.
/// <para>Представляет таблицу.</para>
/// </summary>
public class Table
{
    /// <summary>
    /// Gets or sets a value indicating whether the table has borders.
    /// </summary>
    public bool Border { get; set; } = true;
    /// <summary>
    /// The columns.
    /// </summary>
    public List<Column> Columns { get; } = [];
    /// <summary>
    /// The rows.
    /// </summary>
    public List<Row> Rows { get; } = [];
}
