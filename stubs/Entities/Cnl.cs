// Stand-in for the host's library: the channel entity.
namespace Scada.Data.Entities
{
    /// <summary>
    /// Represents a channel.
    /// </summary>
    public class Cnl
    {
        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        public int CnlNum { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }
    }
}
