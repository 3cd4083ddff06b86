// Stand-in for the host's library: the data of channels at one time.
namespace Scada.Data.Models
{
    /// <summary>
    /// Represents a slice: the data of the channels at one time, CnlData[i] for CnlNums[i].
    /// </summary>
    public class Slice
    {
        /// <summary>
        /// Initializes a new instance with undefined data.
        /// </summary>
        public Slice(DateTime timestamp, int[] cnlNums)
        {
            Timestamp = timestamp;
            CnlNums = cnlNums ?? throw new ArgumentNullException(nameof(cnlNums));
            CnlData = new CnlData[cnlNums.Length];
        }


        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// Gets the channel numbers.
        /// </summary>
        public int[] CnlNums { get; }

        /// <summary>
        /// Gets the channel data.
        /// </summary>
        public CnlData[] CnlData { get; }
    }
}
