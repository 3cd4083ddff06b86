// Stand-in for the host's library: the channel data.
namespace Scada.Data.Models
{
    /// <summary>
    /// Represents channel data: a value and its status.
    /// </summary>
    public struct CnlData
    {
        /// <summary>
        /// The undefined data.
        /// </summary>
        public static readonly CnlData Empty = new(0.0, 0);


        /// <summary>
        /// Initializes a new instance with the defined status, 1.
        /// </summary>
        public CnlData(double val)
            : this(val, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public CnlData(double val, int stat)
        {
            Val = val;
            Stat = stat;
        }


        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Val { get; set; }

        /// <summary>
        /// Gets or sets the status; 0 means undefined.
        /// </summary>
        public int Stat { get; set; }

        /// <summary>
        /// Gets a value indicating whether the data is defined.
        /// </summary>
        public readonly bool IsDefined => Stat > 0;
    }
}
