/*
 * Reads the document part of a report definition. An optional DocumentOptions child sets the
 * heading and status-colour flags. Each Section child then becomes a section configuration whose
 * class is chosen by its type attribute; the section loads itself and is appended to Sections in
 * document order.
 */
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Document configuration.
    /// <para>Конфигурация документа.</para>
    /// </summary>
    public class DocumentConfig
    {
        /// <summary>
        /// Gets the document options.
        /// </summary>
        public DocumentOptions DocumentOptions { get; }= new DocumentOptions();

        /// <summary>
        /// Gets the report sections.
        /// </summary>
        public List<SectionConfig> Sections { get; } = new List<SectionConfig>();


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // load document options
            XmlNode docOptNode = xmlNode.SelectSingleNode("DocumentOptions");
            // Without a DocumentOptions element the defaults stay: empty heading, heading hidden,
            // no status colours.
            if (docOptNode != null)
                DocumentOptions.LoadFromXml(docOptNode);

            // load sections
            foreach (XmlElement secElem in xmlNode.SelectNodes("Section"))
            {
                SectionType sectionType =
                    ScadaUtils.GetAttrAsEnum<SectionType>(secElem, "type", SectionType.Unknown);

                // A missing type attribute falls back to Unknown, which like any type without a
                // case here gives null, so that section is skipped rather than added.
                SectionConfig sectionConfig = sectionType switch
                {
                    SectionType.TimeData => new TimeDataSectionConfig(),
                    SectionType.TimeTime => new TimeTimeSectionConfig(),
                    SectionType.DataData => new DataDataSectionConfig(),
                    _ => null
                };

                if (sectionConfig != null)
                {
                    sectionConfig.LoadFromXml(secElem);
                    Sections.Add(sectionConfig);
                }
            }
        }
    }
}
