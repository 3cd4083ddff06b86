// Stand-in for the host's library: the configuration database, holding the channels.
using Scada.Data.Entities;

namespace Scada
{
    /// <summary>
    /// Represents the configuration database.
    /// </summary>
    public class ConfigDatabase
    {
        /// <summary>
        /// Gets the channel table.
        /// </summary>
        public CnlTable CnlTable { get; } = new();
    }

    /// <summary>
    /// Represents the table of channels by number.
    /// </summary>
    public class CnlTable
    {
        private readonly Dictionary<int, Cnl> items = [];

        /// <summary>
        /// Adds or replaces the channel.
        /// </summary>
        public void AddItem(Cnl cnl)
        {
            items[cnl.CnlNum] = cnl;
        }

        /// <summary>
        /// Gets the channel by number, or null if it is not found.
        /// </summary>
        public Cnl GetItem(int cnlNum)
        {
            return items.GetValueOrDefault(cnlNum);
        }
    }
}
