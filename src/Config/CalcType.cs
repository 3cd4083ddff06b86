namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Specifies the calculation type used to obtain a value from an input.
    /// <para>Задает тип расчета, применяемый для получения значения из входного потока.</para>
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// No calculation is required.
        /// </summary>
        None,

        /// <summary>
        /// Current value.
        /// </summary>
        Val,

        /// <summary>
        /// First value.
        /// </summary>
        FirstVal,

        /// <summary>
        /// Last value.
        /// </summary>
        LastVal,

        /// <summary>
        /// Difference between last and first values.
        /// </summary>
        Diff,

        /// <summary>
        /// Difference between next and current values.
        /// </summary>
        DiffNext,

        /// <summary>
        /// Constant value.
        /// </summary>
        Const,

        /// <summary>
        /// Formula.
        /// </summary>
        Formula
    }
}
