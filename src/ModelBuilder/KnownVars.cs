namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// Contains the names of known variables.
    /// <para>Содержит имена известных переменных.</para>
    /// </summary>
    public static class KnownVars
    {
        /// <summary>
        /// The channel number.
        /// </summary>
        public const string CnlNum = "{CnlNum}";

        /// <summary>
        /// The channel name.
        /// </summary>
        public const string CnlName = "{CnlName}";
    }
}
