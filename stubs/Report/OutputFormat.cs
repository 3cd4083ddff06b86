// Stand-in for the host's library: the report formats.
namespace Scada.Report
{
    /// <summary>
    /// Specifies the report output formats.
    /// </summary>
    public enum OutputFormat
    {
        /// <summary>
        /// The format the report configuration names.
        /// </summary>
        Default,

        /// <summary>
        /// HTML page.
        /// </summary>
        Html,

        /// <summary>
        /// Excel workbook.
        /// </summary>
        Xlsx,

        /// <summary>
        /// PDF document.
        /// </summary>
        Pdf
    }
}
