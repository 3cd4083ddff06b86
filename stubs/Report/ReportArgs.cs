// Stand-in for the host's library: the generic report arguments.
namespace Scada.Report
{
    /// <summary>
    /// Represents the report arguments.
    /// </summary>
    public class ReportArgs
    {
        /// <summary>
        /// Gets or sets the start of the report period, UTC.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end of the report period, UTC.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the archive code; empty means the default archive.
        /// </summary>
        public string ArchiveCode { get; set; } = "";

        /// <summary>
        /// Gets or sets the output format.
        /// </summary>
        public OutputFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the arguments of a particular report.
        /// </summary>
        public IDictionary<string, object> CustomArgs { get; set; }


        /// <summary>
        /// Validates the arguments and throws an exception if they are invalid.
        /// </summary>
        public virtual void Validate()
        {
            if (EndTime < StartTime)
                throw new ScadaException("Invalid report period.") { MessageIsPublic = true };
        }
    }
}
