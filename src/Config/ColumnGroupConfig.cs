using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Column group configuration.
    /// <para>Конфигурация группы столбцов.</para>
    /// </summary>
    public class ColumnGroupConfig : ElementConfig
    {
        /// <summary>
        /// Gets the columns.
        /// </summary>
        public List<ColumnConfig> Columns { get; } = new List<ColumnConfig>();

        /// <summary>
        /// Gets or sets the column group name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        public override IEnumerable<ElementConfig> Children => Columns;


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            // Only direct Column children are read; each gets this group as its Parent so
            // percolated settings fall back to the group.
            base.LoadFromXml(xmlElem);
            Name = ScadaUtils.GetAttrAsString(xmlElem, "name");

            foreach (XmlElement colElem in xmlElem.SelectNodes("Column"))
            {
                // Parent is set before loading, so the chain is already in place while the column
                // loads.
                ColumnConfig columnConfig = new() { Parent = this };
                columnConfig.LoadFromXml(colElem);
                Columns.Add(columnConfig);
            }
        }
    }
}
