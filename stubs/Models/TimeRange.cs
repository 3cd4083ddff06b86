// Stand-in for the host's library: the time range.
namespace Scada.Data.Models
{
    /// <summary>
    /// Represents a time range; the start is included, the end when EndInclusive is set.
    /// </summary>
    public struct TimeRange
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TimeRange(DateTime startTime, DateTime endTime, bool endInclusive)
        {
            StartTime = startTime;
            EndTime = endTime;
            EndInclusive = endInclusive;
        }


        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the end time belongs to the range.
        /// </summary>
        public bool EndInclusive { get; set; }


        /// <summary>
        /// Determines whether the range contains the time.
        /// </summary>
        public readonly bool Contains(DateTime time)
        {
            return StartTime <= time && (time < EndTime || EndInclusive && time == EndTime);
        }
    }
}
