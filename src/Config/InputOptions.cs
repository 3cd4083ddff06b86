using System.Xml;
using Scada.Report;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Options for creating input forms.
    /// <para>Параметры создания входных форм.</para>
    /// </summary>
    public class InputOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to allow the user to specify the period.
        /// </summary>
        public bool SelectPeriod { get; set; }

        /// <summary>
        /// Gets or sets the period control type.
        /// </summary>
        public PeriodControl PeriodControl { get; set;} = PeriodControl.CalendarAndBtnGroup;

        /// <summary>
        /// Gets or sets the maximum period in days.
        /// </summary>
        public int MaxPeriod { get; set; } = 31;

        /// <summary>
        /// Gets or sets a value indicating whether to allow the user to specify the archive.
        /// </summary>
        public bool SelectArchive { get; set; }

        /// <summary>
        /// Gets or sets the default archive.
        /// </summary>
        public string DefaultArchive { get; set; } = "Hour";

        /// <summary>
        /// Gets or sets a value indicating whether to allow the user to specify the channels.
        /// </summary>
        public bool SelectChannels { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow the user to specify the report format.
        /// </summary>
        public bool SelectFormat { get; set; }

        /// <summary>
        /// Gets or sets the default format.
        /// </summary>
        public OutputFormat DefaultFormat { get; set; } = OutputFormat.Html;

        /// <summary>
        /// Gets the default format name.
        /// </summary>
        public string DefaultFormatStr => DefaultFormat.ToString();


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            // Settings missing from the XML keep their current values, except the four Select
            // flags, which are read as booleans every time.
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            SelectPeriod = ScadaUtils.GetChildAsBool(xmlNode, "SelectPeriod");
            SelectArchive = ScadaUtils.GetChildAsBool(xmlNode, "SelectArchive");
            SelectChannels = ScadaUtils.GetChildAsBool(xmlNode, "SelectChannels");
            SelectFormat = ScadaUtils.GetChildAsBool(xmlNode, "SelectFormat");
            PeriodControl = ScadaUtils.GetChildAsEnum(xmlNode, "PeriodControl", PeriodControl);
            MaxPeriod = ScadaUtils.GetChildAsInt(xmlNode, "MaxPeriod", MaxPeriod);
            DefaultArchive = ScadaUtils.GetChildAsString(xmlNode, "DefaultArchive", DefaultArchive);
            DefaultFormat = ScadaUtils.GetChildAsEnum(xmlNode, "DefaultFormat", DefaultFormat);
        }
    }
}
