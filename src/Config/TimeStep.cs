namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the time step.
    /// <para>Задает шаг времени.</para>
    /// </summary>
    public enum TimeStep
    {
        /// <summary>
        /// Minute.
        /// </summary>
        Minute,

        /// <summary>
        /// Hour.
        /// </summary>
        Hour,

        /// <summary>
        /// Day.
        /// </summary>
        Day,

        /// <summary>
        /// Month.
        /// </summary>
        Month
    }
}
