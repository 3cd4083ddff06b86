namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the section types.
    /// <para>Задает типы секций.</para>
    /// </summary>
    public enum SectionType
    {
        /// <summary>
        /// Unknown section type.
        /// </summary>
        Unknown,

        /// <summary>
        /// Time as rows, data as columns.
        /// </summary>
        TimeData,

        /// <summary>
        /// Time as both rows and columns.
        /// </summary>
        TimeTime,

        /// <summary>
        /// Data as both rows and columns.
        /// </summary>
        DataData
    }
}
