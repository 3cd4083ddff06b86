using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Row group configuration.
    /// <para>Конфигурация группы строк.</para>
    /// </summary>
    public class RowGroupConfig : ElementConfig
    {
        /// <summary>
        /// Gets the rows.
        /// </summary>
        public List<RowConfig> Rows { get; } = new List<RowConfig>();

        /// <summary>
        /// Gets or sets the row group name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        public override IEnumerable<ElementConfig> Children => Rows;


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            base.LoadFromXml(xmlElem);
            Name = ScadaUtils.GetAttrAsString(xmlElem, "name");

            // Only direct Row children are read; rows inherit channel, style and aggregate
            // settings from this group through Parent.
            foreach (XmlElement rowElem in xmlElem.SelectNodes("Row"))
            {
                RowConfig rowConfig = new() { Parent = this };
                rowConfig.LoadFromXml(rowElem);
                Rows.Add(rowConfig);
            }
        }
    }
}
