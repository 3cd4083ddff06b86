// Stand-in for the host's library: the archive entity.
namespace Scada.Data.Entities
{
    /// <summary>
    /// Represents an archive.
    /// </summary>
    public class Archive
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the archive bit.
        /// </summary>
        public int Bit { get; set; }
    }
}
