namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a table column.
/// <para>Представляет несколько ячеек в таблице, одинаково расположенный по вертикали.</para>
/// </summary>
public class Column : Element
{
}
