using System;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Represents the base configuration of a report section.
    /// <para>Представляет базовую конфигурацию секции отчета.</para>
    /// </summary>
    public abstract class SectionConfig
    {
        /// <summary>
        /// Gets the basic section options.
        /// </summary>
        public SectionOptions BaseSectionOptions { get; init; }

        /// <summary>
        /// Gets the basic data options.
        /// </summary>
        public DataOptions BaseDataOptions { get; init; }

        /// <summary>
        /// Gets the root element of a section.
        /// </summary>
        public ElementConfig RootElement { get; init; }


        /// <summary>
        /// Loads the section configuration from the XML node.
        /// </summary>
        public virtual void LoadFromXml(XmlNode xmlNode)
        {
            // A null node is rejected up front, so the sections below can assume a node to query.
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Each child is optional; when it is absent, the matching options keep their defaults
            // or earlier values, so loading never clears a setting.
            if (xmlNode.SelectSingleNode("SectionOptions") is { } sectionOptionsNode)
            {
                // Options set to null by a derived class are skipped silently rather than failing
                // the load.
                BaseSectionOptions?.LoadFromXml(sectionOptionsNode);
            }

            if (xmlNode.SelectSingleNode("DataOptions") is { } dataOptionsNode)
            {
                BaseDataOptions?.LoadFromXml(dataOptionsNode);
            }

            // The table is read only when the child is an element named Table, since the element
            // loader needs an XmlElement.
            if (xmlNode.SelectSingleNode("Table") is XmlElement tableElem)
            {
                RootElement?.LoadFromXml(tableElem);
            }
        }
    }
}
