// Stand-in for the host's library: the trend of one channel.
namespace Scada.Data.Models
{
    /// <summary>
    /// Represents a point of a trend.
    /// </summary>
    public readonly struct TrendPoint(DateTime timestamp, double val, int stat)
    {
        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        public DateTime Timestamp { get; } = timestamp;

        /// <summary>
        /// Gets the value.
        /// </summary>
        public double Val { get; } = val;

        /// <summary>
        /// Gets the status.
        /// </summary>
        public int Stat { get; } = stat;
    }

    /// <summary>
    /// Represents the trend of a channel, its points sorted by time.
    /// </summary>
    public class Trend(int cnlNum, int capacity)
    {
        /// <summary>
        /// Gets the channel number.
        /// </summary>
        public int CnlNum { get; } = cnlNum;

        /// <summary>
        /// Gets the points.
        /// </summary>
        public List<TrendPoint> Points { get; } = new(capacity);
    }
}
