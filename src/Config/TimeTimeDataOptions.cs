using Scada.Lang;
using System;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the data options for a time-time report section.
    /// <para>Задает параметры данных для секции отчета "время-время".</para>
    /// </summary>
    public class TimeTimeDataOptions : DataOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the first time should be skipped when constructing a table.
        /// </summary>
        public bool SkipFirst { get; set; }
    
        /// <summary>
        /// Gets or sets a value indicating whether the last time should be skipped when constructing a table.
        /// </summary>
        public bool SkipLast { get; set; }

        /// <summary>
        /// Gets or sets the time step used to construct columns.
        /// </summary>
        public TimeSpan ColumnStep { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the time step used to construct rows.
        /// </summary>
        public TimeStep RowStep { get; set; }


        /// <summary>
        /// Loads the options from the XML node.
        /// </summary>
        public override void LoadFromXml(XmlNode xmlNode)
        {
            base.LoadFromXml(xmlNode);
            SkipFirst = ScadaUtils.GetChildAsBool(xmlNode, "SkipFirst");
            SkipLast = ScadaUtils.GetChildAsBool(xmlNode, "SkipLast");
            ColumnStep = ScadaUtils.GetChildAsTimeSpan(xmlNode, "ColumnStep");
            // A missing or unrecognized row step falls back to Minute.
            RowStep = ScadaUtils.GetChildAsEnum(xmlNode, "RowStep", TimeStep.Minute);
        }

        /// <summary>
        /// Validates the data options.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // Unlike the time-data section, a positive column step is always required, because
            // columns are constructed from it.
            if (ColumnStep <= TimeSpan.Zero)
            {
                throw new ScadaException(
                    Locale.IsRussian ? "Некорректный шаг времени для столбцов." : "Invalid time step for columns.")
                {
                    MessageIsPublic = true
                };
            }
        }
    }
}
