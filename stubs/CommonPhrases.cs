// Stand-in for the host's library: the common phrases, in English.
namespace Scada
{
    /// <summary>
    /// The phrases used by several parts of the system.
    /// </summary>
    public static class CommonPhrases
    {
        /// <summary>
        /// The message that a named file is not found; {0} is the file name.
        /// </summary>
        public static string NamedFileNotFound { get; set; } = "File {0} not found.";

        /// <summary>
        /// The caption of an entity; {0} is its number, {1} its name.
        /// </summary>
        public static string EntityCaption { get; set; } = "[{0}] {1}";
    }
}
