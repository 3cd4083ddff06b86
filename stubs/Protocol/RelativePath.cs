// Stand-in for the host's library: a path relative to a folder of the SCADA server.
namespace Scada.Protocol
{
    /// <summary>
    /// Specifies the top folders of the server.
    /// </summary>
    public enum TopFolder
    {
        /// <summary>
        /// The views, where the report configurations are.
        /// </summary>
        View
    }

    /// <summary>
    /// Specifies the application folders.
    /// </summary>
    public enum AppFolder
    {
        /// <summary>
        /// The root of the top folder.
        /// </summary>
        Root
    }

    /// <summary>
    /// Represents a path relative to a server folder.
    /// </summary>
    public class RelativePath(TopFolder topFolder, AppFolder appFolder, string path)
    {
        /// <summary>
        /// Gets the top folder.
        /// </summary>
        public TopFolder TopFolder { get; } = topFolder;

        /// <summary>
        /// Gets the application folder.
        /// </summary>
        public AppFolder AppFolder { get; } = appFolder;

        /// <summary>
        /// Gets the path within the folder.
        /// </summary>
        public string Path { get; } = path;
    }
}
