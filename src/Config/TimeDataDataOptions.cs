using Scada.Lang;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the data options for a time-data report section.
    /// <para>Задает параметры данных для секции отчета "время-данные".</para>
    /// </summary>
    public class TimeDataDataOptions : DataOptions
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
        /// Gets or sets the time detailing.
        /// </summary>
        public TimeDetailing TimeDetailing { get; set; }

        /// <summary>
        /// Gets or sets the time step.
        /// </summary>
        public TimeSpan TimeStep { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets a value indicating whether only dates should be shown instead of the full datetime values.
        /// </summary>
        public bool ShowDatesOnly { get; set; }

        /// <summary>
        /// Gets the exact times.
        /// </summary>
        public List<TimeSpan> ExactTimes { get; } = [];


        /// <summary>
        /// Loads the options from the XML node.
        /// </summary>
        public override void LoadFromXml(XmlNode xmlNode)
        {
            base.LoadFromXml(xmlNode);
            SkipFirst = ScadaUtils.GetChildAsBool(xmlNode, "SkipFirst");
            SkipLast = ScadaUtils.GetChildAsBool(xmlNode, "SkipLast");
            // A missing or unrecognized detailing falls back to All.
            TimeDetailing = ScadaUtils.GetChildAsEnum(xmlNode, "TimeDetailing", TimeDetailing.All);
            // The step is read for every detailing but checked by Validate only when detailing is
            // Step.
            TimeStep = ScadaUtils.GetChildAsTimeSpan(xmlNode, "TimeStep");
            ShowDatesOnly = ScadaUtils.GetChildAsBool(xmlNode, "ShowDatesOnly");

            // The list is comma separated and empty entries are dropped, so "08:00,,20:00" gives
            // two times and an empty string gives none.
            string[] exactTimesStr = ScadaUtils.GetChildAsString(xmlNode, "ExactTimes").Split(',',
                StringSplitOptions.RemoveEmptyEntries);

            // Times are appended and the list is never cleared, so loading twice accumulates
            // duplicates.
            foreach (string timeStr in exactTimesStr)
            {
                // Each entry is parsed as a full date-time and only its time of day is kept; an
                // entry that does not parse makes the whole load fail.
                ExactTimes.Add(ScadaUtils.XmlParseDateTime(timeStr).TimeOfDay);
            }
        }

        /// <summary>
        /// Validates the data options.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // A zero or negative step would never advance the row time, so Step detailing requires
            // a positive step.
            if (TimeDetailing == TimeDetailing.Step && TimeStep <= TimeSpan.Zero)
            {
                // The message is marked public so it can be shown to the user in the current
                // language.
                throw new ScadaException(
                    Locale.IsRussian ? "Некорректный шаг времени." : "Invalid time step.")
                {
                    MessageIsPublic = true
                };
            }
        }
    }
}
