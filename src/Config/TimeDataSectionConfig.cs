namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Represents the configuration of a time-data report section.
    /// <para>Представляет конфигурацию секции отчета "время-данные".</para>
    /// </summary>
    public class TimeDataSectionConfig : SectionConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeDataSectionConfig()
        {
            // The concrete option and table types are created here, because the typed accessors
            // below cast to them and would throw with any other instance.
            BaseSectionOptions = new SectionOptions();
            BaseDataOptions = new TimeDataDataOptions();
            RootElement = new TimeDataTableConfig();
        }

        /// <summary>
        /// Gets the section options.
        /// </summary>
        public SectionOptions SectionOptions => BaseSectionOptions;

        /// <summary>
        /// Gets the data options.
        /// </summary>
        public TimeDataDataOptions DataOptions => (TimeDataDataOptions)BaseDataOptions;

        /// <summary>
        /// Gets the table configuration, the root element of the section. 
        /// </summary>
        public TimeDataTableConfig Table => (TimeDataTableConfig)RootElement;
    }
}
