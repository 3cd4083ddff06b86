// Stand-in for the host's library: the trends of several channels on common timestamps.
namespace Scada.Data.Models
{
    /// <summary>
    /// Represents trends of several channels: Trends[i] belongs to CnlNums[i], and Trends[i][j]
    /// is its data at Timestamps[j].
    /// </summary>
    public class TrendBundle
    {
        /// <summary>
        /// Initializes a new instance with empty trends.
        /// </summary>
        public TrendBundle(int[] cnlNums, int capacity)
        {
            CnlNums = cnlNums ?? throw new ArgumentNullException(nameof(cnlNums));
            Timestamps = new List<DateTime>(capacity);
            Trends = cnlNums.Select(_ => new List<CnlData>(capacity)).ToArray();
        }


        /// <summary>
        /// Gets the channel numbers.
        /// </summary>
        public int[] CnlNums { get; }

        /// <summary>
        /// Gets the common timestamps.
        /// </summary>
        public List<DateTime> Timestamps { get; }

        /// <summary>
        /// Gets the trends.
        /// </summary>
        public List<CnlData>[] Trends { get; }
    }
}
