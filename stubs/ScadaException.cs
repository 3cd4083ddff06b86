// Stand-in for the host's library: the exception of the SCADA system.
namespace Scada
{
    /// <summary>
    /// Represents an exception raised by the SCADA system.
    /// </summary>
    public class ScadaException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ScadaException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ScadaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        /// <summary>
        /// Gets or sets a value indicating whether the message can be shown to the user.
        /// </summary>
        public bool MessageIsPublic { get; set; }
    }
}
