namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Represents the configuration of a time-time report section.
    /// <para>Представляет конфигурацию секции отчета "время-время".</para>
    /// </summary>
    public class TimeTimeSectionConfig : SectionConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeTimeSectionConfig()
        {
            // The time-time section uses a plain TableConfig; its columns come from the column
            // step, not from configured columns.
            BaseSectionOptions = new SectionOptions();
            // DataOptions casts BaseDataOptions to TimeTimeDataOptions, so this instance must stay
            // of that type.
            BaseDataOptions = new TimeTimeDataOptions();
            RootElement = new TableConfig();
        }

        /// <summary>
        /// Gets the section options.
        /// </summary>
        public SectionOptions SectionOptions => BaseSectionOptions;

        /// <summary>
        /// Gets the data options.
        /// </summary>
        public TimeTimeDataOptions DataOptions => (TimeTimeDataOptions)BaseDataOptions;

        /// <summary>
        /// Gets the table configuration, the root element of the section. 
        /// </summary>
        public TableConfig Table => (TableConfig)RootElement;
    }
}
