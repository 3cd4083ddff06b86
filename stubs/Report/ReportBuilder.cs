// Stand-in for the host's library: the base class of the report builders.
namespace Scada.Report
{
    /// <summary>
    /// Represents the base class of the report builders.
    /// </summary>
    public abstract class ReportBuilder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected ReportBuilder(IReportContext reportContext)
        {
            ReportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
        }


        /// <summary>
        /// Gets the report context.
        /// </summary>
        public IReportContext ReportContext { get; }

        /// <summary>
        /// Gets the time the report was generated, UTC.
        /// </summary>
        public DateTime GenerateTime { get; protected set; }


        /// <summary>
        /// Generates the report to the stream.
        /// </summary>
        public abstract void Generate(ReportArgs args, Stream outStream);
    }
}
