namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Data-Data report section configuration.
    /// <para>Конфигурация секции отчёта Данные-Данные.</para>
    /// </summary>
    public class DataDataSectionConfig : SectionConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DataDataSectionConfig()
        {
            // The typed properties below cast these base fields, so the types set here must match
            // those casts.
            BaseSectionOptions = new DataDataSectionOptions();
            BaseDataOptions = new DataOptions();
            RootElement = new DataDataTableConfig();
        }

        /// <summary>
        /// Gets the section options.
        /// </summary>
        public DataDataSectionOptions SectionOptions => (DataDataSectionOptions)BaseSectionOptions;

        /// <summary>
        /// Gets the data options.
        /// </summary>
        public DataOptions DataOptions => BaseDataOptions;

        /// <summary>
        /// Gets the table configuration.
        /// </summary>
        public DataDataTableConfig Table => (DataDataTableConfig)RootElement;
    }
}
