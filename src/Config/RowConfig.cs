using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Row configuration.
    /// <para>Конфигурация строки.</para>
    /// </summary>
    public class RowConfig : ElementConfig
    {
        /// <summary>
        /// Gets the cells.
        /// </summary>
        public List<CellConfig> Cells { get; } = new List<CellConfig>();

        /// <summary>
        /// Gets or sets the row name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        public override IEnumerable<ElementConfig> Children => Cells;


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            base.LoadFromXml(xmlElem);
            Name = ScadaUtils.GetAttrAsString(xmlElem, "name");

            // Only direct Cell children are read; each cell's Parent is this row, so settings
            // percolate from the row.
            foreach (XmlElement cellElem in xmlElem.SelectNodes("Cell"))
            {
                CellConfig cellConfig = new() { Parent = this };
                cellConfig.LoadFromXml(cellElem);
                Cells.Add(cellConfig);
            }
        }
    }
}
