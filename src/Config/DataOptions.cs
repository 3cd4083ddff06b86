using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Report data options.
    /// <para>Параметры данных отчёта.</para>
    /// </summary>
    public class DataOptions
    {
        /// <summary>
        /// Gets or sets the time span to prepend to the initial time point.
        /// </summary>
        public TimeSpan PrependTime { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the time span to append to the final time point.
        /// </summary>
        public TimeSpan AppendTime { get; set; } = TimeSpan.Zero;


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public virtual void LoadFromXml(XmlNode xmlNode)
        {
            // Missing child nodes leave both values at the defaults returned by
            // GetChildAsTimeSpan.
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            PrependTime = ScadaUtils.GetChildAsTimeSpan(xmlNode, "PrependTime");
            AppendTime = ScadaUtils.GetChildAsTimeSpan(xmlNode, "AppendTime");
        }

        /// <summary>
        /// Validates the options and throws an exception if the options are invalid.
        /// </summary>
        public virtual void Validate()
        {
        }
    }
}
