namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the time detailing.
    /// <para>Задает детализацию по времени.</para>
    /// </summary>
    public enum TimeDetailing
    {
        /// <summary>
        /// All data.
        /// </summary>
        All,

        /// <summary>
        /// Data with a step.
        /// </summary>
        Step,

        /// <summary>
        /// Hourly data.
        /// </summary>
        Hour,

        /// <summary>
        /// Daily data.
        /// </summary>
        Day,

        /// <summary>
        /// Monthly data.
        /// </summary>
        Month,

        /// <summary>
        /// Data at exact times.
        /// </summary>
        Exact,

        /// <summary>
        /// Data at the beginning and the end of the period.
        /// </summary>
        BeginEnd
    }
}
