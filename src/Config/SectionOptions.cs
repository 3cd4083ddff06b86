using System;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the report section options.
    /// <para>Задает параметры секции отчета.</para>
    /// </summary>
    public class SectionOptions
    {
        /// <summary>
        /// Gets or sets the section identifier.
        /// </summary>
        public string ID { get; set; } = "";

        /// <summary>
        /// Gets or sets the section heading.
        /// </summary>
        public string Subheading { get; set; } = "";

        /// <summary>
        /// Gets or sets a value indicating whether the section heading is visible.
        /// </summary>
        public bool SubheadingVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should be added before rendering a section.
        /// </summary>
        public bool PrependPageBreak { get; set; }


        /// <summary>
        /// Loads the section options from the XML node.
        /// </summary>
        public virtual void LoadFromXml(XmlNode xmlNode)
        {
            // A null node is rejected before any child is read.
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Every property is overwritten, so loading the same options twice leaves only the
            // last node's values.
            ID = ScadaUtils.GetChildAsString(xmlNode, "ID");
            Subheading = ScadaUtils.GetChildAsString(xmlNode, "Subheading");
            // These flags are reassigned on each load, so an absent child may leave a value that
            // differs from the previous one.
            SubheadingVisible = ScadaUtils.GetChildAsBool(xmlNode, "SubheadingVisible");
            PrependPageBreak = ScadaUtils.GetChildAsBool(xmlNode, "PrependPageBreak");
        }
    }
}
