namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Column configuration.
    /// <para>Конфигурация столбца.</para>
    /// </summary>
    public class ColumnConfig : ElementConfig
    {
        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        public string Name { get; set; } = "";


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(System.Xml.XmlElement xmlElem)
        {
            // Shared attributes come first; a missing name attribute results in an empty Name.
            base.LoadFromXml(xmlElem);
            Name = ScadaUtils.GetAttrAsString(xmlElem, "name");
        }
    }
}
