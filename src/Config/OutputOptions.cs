using MigraDocCore.DocumentObjectModel;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Report output options.
    /// <para>Параметры формата вывода отчёта.</para>
    /// </summary>
    public class OutputOptions
    {
        /// <summary>
        /// Gets or sets the paper format.
        /// </summary>
        public PageFormat PageFormat { get; set; } = PageFormat.A4;

        /// <summary>
        /// Gets or sets the paper orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Landscape;

        /// <summary>
        /// Gets or sets the style sheet name.
        /// </summary>
        public string StyleSheet { get; set; } = "";


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Missing nodes keep the current page format and orientation, but StyleSheet is
            // overwritten.
            PageFormat = ScadaUtils.GetChildAsEnum(xmlNode, "PageFormat", PageFormat);
            Orientation = ScadaUtils.GetChildAsEnum(xmlNode, "Orientation", Orientation);
            StyleSheet = ScadaUtils.GetChildAsString(xmlNode, "StyleSheet");
        }
    }
}
