using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using System.IO;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers
{
    /// <summary>
    /// Defines methods to render elastic reports.
    /// <para>Определяет методы для рендеринга эластичных отчетов.</para>
    /// </summary>
    public interface IElasticReportRenderer
    {
        /// <summary>
        /// Renders the specified document to the output stream.
        /// <para>Визуализирует указанный документ в выводной поток.</para>
        /// </summary>
        void Render(Document document, OutputOptions options, Stream outStream);
    }
}
