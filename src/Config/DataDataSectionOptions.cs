using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Data-Data report section options.
    /// <para>Опции секции отчёта Данные-Данные.</para>
    /// </summary>
    public class DataDataSectionOptions : SectionOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the column headers are visible.
        /// </summary>
        public bool ColumnHeadersVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the row headers are visible.
        /// </summary>
        public bool RowHeadersVisible { get; set; }


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public override void LoadFromXml(XmlNode xmlNode)
        {
            // Both flags are false when their child nodes are missing.
            base.LoadFromXml(xmlNode);
            ColumnHeadersVisible = ScadaUtils.GetChildAsBool(xmlNode, "ColumnHeadersVisible");
            RowHeadersVisible = ScadaUtils.GetChildAsBool(xmlNode, "RowHeadersVisible");
        }
    }
}
