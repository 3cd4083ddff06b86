/*
 * Renders a report document model as one HTML page, with an optional stylesheet link pair and a
 * close button, and writes it to a stream as UTF-8. Render builds the whole page in a
 * StringBuilder: the head, then the heading and info lines, then each section as a div that holds
 * an optional subheading and a table. Each table is written as an optional colgroup followed by
 * rows and cells. User text is HTML-encoded and line breaks become br tags. Style names and IDs
 * are written into attributes as they stand.
 */
using Scada.Lang;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using System.Net;
using System.Text;
using Cell = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Cell;
using Column = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Column;
using Row = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Row;
using Table = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Table;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers
{
    /// <summary>
	/// HTML renderer for Elastic Report.
	/// </summary>
	public class ElasticHtmlRenderer : IElasticReportRenderer
    {
        /// <summary>
        /// Folder prefix for the stylesheet files, joined to the file name with no separator. For
        /// example, "/css/" gives "/css/html-style-default.css". When empty, the page gets neither
        /// stylesheet links nor a close button.
        /// </summary>
        private readonly string cssPath = "";
        /// <summary>
        /// Locale dictionary read through dynamic members (CloseButton, NotApplicable), so a
        /// missing entry only fails when the page is rendered.
        /// </summary>
        private readonly dynamic dict;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElasticHtmlRenderer"/> class.
        /// </summary>
        /// <param name="cssPath">The file path to html CSS.</param>
        public ElasticHtmlRenderer(string cssPath)
        {
            this.cssPath = cssPath;
            dict = Locale.GetDictionary(BuilderUtils.DictionaryKey);
        }

        private static string HtmlEncode(string s)
        {
            return WebUtility.HtmlEncode(s);
        }

        /// <summary>
        /// Encoding runs before the replace so the inserted br tags are not escaped. For example,
        /// "&lt;x&gt;\nb" becomes "&amp;lt;x&amp;gt;&lt;br /&gt;b".
        /// </summary>
        private static string HtmlEncodeWithBreak(string s)
        {
            return HtmlEncode(s).Replace("\n", "<br />");
        }

        private void AppendHeadTag(StringBuilder sbHtml, string customStyleSheet)
        {
            sbHtml.AppendLine("<head>")
                .AppendLine("<meta charset=\"utf-8\">")
                .AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");

            // The default sheet is linked first and the custom one second, so custom rules win by
            // cascade order. A custom sheet is ignored unless cssPath is set.
            if (!string.IsNullOrEmpty(cssPath))
            {
                sbHtml.AppendLine($"<link href=\"{cssPath}html-style-default.css\" rel=\"stylesheet\" />");

                if (!string.IsNullOrEmpty(customStyleSheet))
                {
                    // The custom name is lower-cased for the file name, so "Dark" links
                    // html-style-dark.css.
                    sbHtml.AppendFormat("<link href=\"{0}html-style-{1}.css\" rel=\"stylesheet\" />", cssPath, customStyleSheet.ToLowerInvariant())
                          .AppendLine();
                }
            }

            sbHtml.AppendLine("</head>");
        }
        private void AppendCloseButton(StringBuilder sbHtml)
        {
            // Uses the same condition as the stylesheet links, so a page without a cssPath also
            // has no close button.
            if (!string.IsNullOrEmpty(cssPath))
            {
                sbHtml.AppendLine("<button type=\"button\" id=\"btnClose\" onclick=\"window.close()\">" +
                dict.CloseButton + "</button>");
            }
        }

        private static void AppendHeadingHtml(StringBuilder sbHtml, string heading, string info)
        {
            if (!string.IsNullOrEmpty(heading))
            {
                sbHtml.Append(@"<h1 class=""row-heading"">")
                    .Append(HtmlEncodeWithBreak(heading))
                    .AppendLine("</h1>");
            }

            if (!string.IsNullOrEmpty(info))
            {
                sbHtml.Append(@"<div class=""row-info"">")
                    .Append(HtmlEncodeWithBreak(info))
                    .AppendLine("</div>");
            }
        }

        private void AppendSectionHtml(StringBuilder sbHtml, Section section)
        {
            // The section ID goes into the attribute without encoding.
            sbHtml.Append(@"<div id=""").Append(section.Options.ID).AppendLine(@""" class=""section"">");

            if (section.Options.SubheadingVisible)
            {
                AppendSubheadingHtml(sbHtml, section.Options.Subheading);
            }

            AppendTableHtml(sbHtml, section.Table);
            sbHtml.AppendLine("</div>");
        }

        private static void AppendSubheadingHtml(StringBuilder sbHtml, string subheading)
        {
            // An empty subheading is written as a non-breaking space so the h2 element still has
            // content.
            sbHtml.Append("<h2 class=\"row-subheading\">")
                .Append(string.IsNullOrEmpty(subheading) ? "&nbsp;" : HtmlEncodeWithBreak(subheading))
                .AppendLine("</h2>");
        }

        private void AppendTableHtml(StringBuilder sbHtml, Table table)
        {
            sbHtml.AppendLine(table.Border ? 
                @"<table class=""table-bordered"">" : 
                "<table>");

            // The colgroup is left out entirely when no columns are defined, rather than written
            // empty.
            if (table.Columns.Count > 0)
            {
                sbHtml.AppendLine("<colgroup>");

                foreach (Column column in table.Columns)
                {
                    AppendColumnHtml(sbHtml, column);
                }

                sbHtml.AppendLine("</colgroup>");
            }

            foreach (Row row in table.Rows)
            {
                AppendRowHtml(sbHtml, row);
            }

            sbHtml.AppendLine("</table>");
        }

        private static void AppendColumnHtml(StringBuilder sbHtml, Column column)
        {
            sbHtml.Append("<col");

            if (!string.IsNullOrEmpty(column.Style))
            {
                // The style value becomes a CSS class name, written without encoding.
                sbHtml.Append(@" class=""").Append(column.Style).Append(@"""");
            }

            sbHtml.AppendLine(">");
        }

        private void AppendRowHtml(StringBuilder sbHtml, Row row)
        {
            sbHtml.Append("<tr");

            if (!string.IsNullOrEmpty(row.Style))
            {
                sbHtml.Append(@" class=""").Append(row.Style).Append(@"""");
            }

            sbHtml.AppendLine(">");

            foreach (var cell in row.Cells)
            {
                AppendCellHtml(sbHtml, cell);
            }

            sbHtml.AppendLine("</tr>");
        }

        private void AppendCellHtml(StringBuilder sbHtml, Cell cell)
        {
            sbHtml.Append("<td");

            if (!string.IsNullOrEmpty(cell.Style))
            {
                sbHtml.Append(@" class=""").Append(cell.Style).Append(@"""");
            }

            // Spans are written only above 1, since 1 is the HTML default. A cell with ColSpan 3
            // and RowSpan 1 gets only colspan="3".
            if (cell.ColSpan > 1)
            {
                sbHtml.Append(@" colspan=""").Append(cell.ColSpan).Append(@"""");
            }

            if (cell.RowSpan > 1)
            {
                sbHtml.Append(@" rowspan=""").Append(cell.RowSpan).Append(@"""");
            }

            if (!string.IsNullOrEmpty(cell.ForeColor))
            {
                // ForeColor is placed directly into an inline color declaration.
                sbHtml.Append(@" style=""color:").Append(cell.ForeColor).Append(@"""");
            }

            // Text wins when present. If only a formula exists, the dictionary's not-applicable
            // text is shown (not encoded). A cell with neither gets a non-breaking space.
            string cellText = !string.IsNullOrEmpty(cell.Text) ? HtmlEncodeWithBreak(cell.Text) :
                !string.IsNullOrEmpty(cell.Formula) ? dict.NotApplicable : "&nbsp;";

            sbHtml.Append('>').Append(cellText).AppendLine("</td>");
        }

        /// <summary>
        /// Generates report representation and saves it to the output stream.
        /// </summary>
        public void Render(Model.Document document, OutputOptions options, Stream outStream)
        {
            ArgumentNullException.ThrowIfNull(document, nameof(document));
            ArgumentNullException.ThrowIfNull(options, nameof(options));
            ArgumentNullException.ThrowIfNull(outStream, nameof(outStream));

            // The whole page is assembled in memory and written in one call at the end.
            StringBuilder sbHtml = new StringBuilder()
                .AppendLine("<!DOCTYPE html>")
                .AppendLine("<html>");

            AppendHeadTag(sbHtml, options.StyleSheet);
            sbHtml.AppendLine("<body>");
            AppendHeadingHtml(sbHtml, document.Heading, document.Info);

            foreach (Model.Section section in document.Sections)
            {
                AppendSectionHtml(sbHtml, section);
            }

            AppendCloseButton(sbHtml);
            sbHtml.AppendLine("</body>").AppendLine("</html>");

            using StreamWriter writer = new(outStream, Encoding.UTF8, -1, true);
            // The writer is created with leaveOpen true and the default buffer size. Disposing it
            // at method exit flushes the HTML but leaves outStream open for the caller.
            writer.Write(sbHtml);
        }
    }
}
