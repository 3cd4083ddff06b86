namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the function used to aggregate multiple time series by a step.
    /// <para>Задает функцию, применяемую для агрегации групп временных рядов с заданным шагом.</para>
    /// </summary>
    public enum AggregateFunc
    {
        /// <summary>
        /// The sum of values.
        /// </summary>
        Sum,

        /// <summary>
        /// The average of values.
        /// </summary>
        Avg,

        /// <summary>
        /// The minimum of values.
        /// </summary>
        Min,

        /// <summary>
        /// The maximum of values.
        /// </summary>
        Max
    }
}
