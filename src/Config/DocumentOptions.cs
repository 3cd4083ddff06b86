using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Document options.
    /// <para>Параметры документа.</para>
    /// </summary>
    public class DocumentOptions
    {
        /// <summary>
        /// Gets or sets the document heading.
        /// </summary>
        public string Heading { get; set; } = "";
        
        /// <summary>
        /// Gets or sets a value indicating whether the heading is visible.
        /// </summary>
        public bool HeadingVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to color numeric cells depending on their statuses.
        /// </summary>
        public bool UseStatusColor { get; set; }


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Missing child nodes result in an empty heading and in false for both flags.
            Heading = ScadaUtils.GetChildAsString(xmlNode, "Heading");
            HeadingVisible = ScadaUtils.GetChildAsBool(xmlNode, "HeadingVisible");
            UseStatusColor = ScadaUtils.GetChildAsBool(xmlNode, "UseStatusColor");
        }
    }
}
