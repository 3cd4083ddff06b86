using System.IO;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Report configuration.
    /// <para>Конфигурация отчёта.</para>
    /// </summary>
    public class ReportConfig
    {
        /// <summary>
        /// Gets the input options.
        /// </summary>
        public InputOptions InputOptions { get; } = new InputOptions();

        /// <summary>
        /// Gets the output options.
        /// </summary>
        public OutputOptions OutputOptions { get; } = new OutputOptions();

        /// <summary>
        /// Gets the document configuration.
        /// </summary>
        public DocumentConfig Document { get; } = new DocumentConfig();


        /// <summary>
        /// Loads the configuration from the stream.
        /// </summary>
        public void Load(Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream, nameof(stream));

            XmlDocument xmlDoc = new();
            // Throws on malformed XML. An empty document leaves rootElem null, and the next line
            // then fails.
            xmlDoc.Load(stream);

            XmlElement rootElem = xmlDoc.DocumentElement;
            // Each section is optional; a missing node keeps the defaults.
            XmlNode inputOptNode = rootElem.SelectSingleNode("InputOptions");
            if (inputOptNode != null)
                InputOptions.LoadFromXml(inputOptNode);

            XmlNode outputOptNode = rootElem.SelectSingleNode("OutputOptions");
            if (outputOptNode != null)
                OutputOptions.LoadFromXml(outputOptNode);

            XmlNode docNode = rootElem.SelectSingleNode("Document");
            if (docNode != null)
                Document.LoadFromXml(docNode);
        }
    }
}
