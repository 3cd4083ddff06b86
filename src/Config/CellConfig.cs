namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Cell configuration.
    /// <para>Конфигурация ячейки.</para>
    /// </summary>
    public class CellConfig : ElementConfig
    {
    }
}
