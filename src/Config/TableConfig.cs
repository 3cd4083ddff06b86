using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the table configuration.
    /// <para>Задает конфигурацию таблицы.</para>
    /// </summary>
    public class TableConfig : ElementConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether a table should have borders.
        /// </summary>
        public bool Border { get; set; } = true;


        /// <summary>
        /// Loads the element configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            base.LoadFromXml(xmlElem);
            // The current value is passed as the default, so a missing border attribute keeps
            // borders on.
            Border = ScadaUtils.GetAttrAsBool(xmlElem, "border", Border);
        }
    }
}
