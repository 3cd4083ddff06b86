/*
 * Renders a report document model as a PDF through MigraDocCore and writes it to a stream. Render
 * builds one MigraDoc section and loads the default and optional custom XML style templates into
 * it. It then sets the page format and orientation and adds centered page-number footers. The
 * heading, info and each model section are added as paragraphs and tables, styled by element kind
 * or style name through the PdfStyleManager. The finished document is laid out with
 * PdfDocumentRenderer and saved to the caller's stream.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Fonts;
using Scada.Lang;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using Column = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Column;
using Document = MigraDocCore.DocumentObjectModel.Document;
using Row = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Row;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers
{
    /// <summary>
    /// PDF renderer for Elastic Report.
    /// </summary>
    public class ElasticPdfRenderer : IElasticReportRenderer
    {
        /// <summary>
        /// Runs once per process, before the first use of the class, and sets the font resolver
        /// globally for all PdfSharpCore rendering.
        /// </summary>
        static ElasticPdfRenderer()
        {
            GlobalFontSettings.FontResolver = new ElasticFontResolver();
        }

        private readonly string templateDir;
        private readonly PdfStyleManager styleManager;
        private readonly dynamic dict;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElasticPdfRenderer"/> class.
        /// </summary>
        /// <param name="templateDir">The templates directory.</param>
        public ElasticPdfRenderer(string templateDir)
        {
            // A null template folder is rejected at construction time, because every render needs
            // it to find the style files.
            this.templateDir = templateDir ?? throw new ArgumentNullException(nameof(templateDir));
            styleManager = new PdfStyleManager();
            dict = Locale.GetDictionary(BuilderUtils.DictionaryKey);
        }

        /// <summary>
        /// The default template is loaded first and a custom one after it. The custom file name
        /// keeps the given case, so "Dark" loads PdfStyleDark.xml.
        /// </summary>
        private void LoadStyles(string customStyleSheet, Document migraDocument)
        {
            styleManager.Load(Path.Combine(templateDir, "PdfStyleDefault.xml"), migraDocument);

            if (!string.IsNullOrEmpty(customStyleSheet))
            {
                styleManager.Load(Path.Combine(templateDir, "PdfStyle" + customStyleSheet + ".xml"), migraDocument);
            }
        }

        private static void SetStyles(Document migraDocument, MigraDocCore.DocumentObjectModel.Section migraSection,
            OutputOptions options)
        {
            // Runs after LoadStyles so the centered footer alignment overrides whatever the
            // templates set.
            migraDocument.Styles[StyleNames.Footer].ParagraphFormat.Alignment = ParagraphAlignment.Center;
            migraSection.PageSetup.PageFormat = options.PageFormat;
            migraSection.PageSetup.Orientation = options.Orientation;
        }

        private static void AppendPageNumbers(MigraDocCore.DocumentObjectModel.Section migraSection)
        {
            Paragraph paragraph = new Paragraph();
            paragraph.AddPageField();
            // With odd and even footers enabled, odd pages use the Primary footer and even pages
            // use EvenPage, so both get a page field. The second is a clone because a paragraph
            // can only be added to one parent.
            migraSection.PageSetup.OddAndEvenPagesHeaderFooter = true;
            migraSection.PageSetup.StartingNumber = 1;
            migraSection.Footers.Primary.Add(paragraph);
            migraSection.Footers.EvenPage.Add(paragraph.Clone());
        }

        private void AppendHeading(MigraDocCore.DocumentObjectModel.Section migraSection, string heading, string info)
        {
            if (!string.IsNullOrEmpty(heading))
            {
                Paragraph paragraph = migraSection.AddParagraph(heading);
                styleManager.SetStyle(paragraph, ElemStyle.HeadingRow);
            }

            if (!string.IsNullOrEmpty(info))
            {
                Paragraph paragraph = migraSection.AddParagraph(info);
                styleManager.SetStyle(paragraph, ElemStyle.InfoRow);
            }
        }

        private void AppendSection(MigraDocCore.DocumentObjectModel.Section migraSection, Model.Section sectionModel)
        {
            // Page breaks before a section apply only to PDF output.
            if (sectionModel.Options.PrependPageBreak)
            {
                migraSection.AddPageBreak();
            }

            if (sectionModel.Options.SubheadingVisible)
            {
                AppendSubheading(migraSection, sectionModel.Options.Subheading);
            }

            AppendTable(migraSection, sectionModel.Table);
        }

        /// <summary>
        /// Unlike the HTML output, an empty subheading is added as an empty paragraph with no
        /// placeholder.
        /// </summary>
        private void AppendSubheading(MigraDocCore.DocumentObjectModel.Section migraSection, string subheading)
        {
            Paragraph paragraph = migraSection.AddParagraph(subheading);
            styleManager.SetStyle(paragraph, ElemStyle.SubheadingRow);
        }

        private void AppendTable(MigraDocCore.DocumentObjectModel.Section migraSection, Model.Table tableModel)
        {
            // AddRow gives each row one cell per column already added, so all columns must exist
            // before the first row.
            Table migraTable = new Table();
            migraTable.Borders.Visible = tableModel.Border;

            foreach (Column columnModel in tableModel.Columns)
            {
                var migraColumn = migraTable.AddColumn();
                styleManager.SetStyle(migraColumn, columnModel.Style);
            }

            foreach (Row rowModel in tableModel.Rows)
            {
                var migraRow = migraTable.AddRow();
                // Header rows are repeated at the top of each page the table spans.
                migraRow.HeadingFormat = rowModel.IsHeader;
                styleManager.SetStyle(migraRow, rowModel.Style);

                for (int i = 0, cnt = rowModel.Cells.Count; i < cnt; i++)
                {
                    var cellModel = rowModel.Cells[i];
                    // A non-negative Index places the cell in that column, and otherwise the list
                    // position is used. For example, if cell 0 has ColSpan 2, the next cell needs
                    // Index 2 to skip the merged column.
                    var migraCell = migraRow.Cells[cellModel.Index >= 0 ? cellModel.Index : i];

                    // MigraDoc counts extra cells to merge, so ColSpan 1 gives MergeRight 0 and
                    // ColSpan 3 gives 2.
                    migraCell.MergeRight = cellModel.ColSpan - 1;
                    migraCell.MergeDown = cellModel.RowSpan - 1;

                    // Text is used when present or when there is no formula, with null becoming
                    // "". A formula with no text shows the not-applicable text. For example, Text
                    // null and Formula "x" gives the dictionary text, while both null gives "".
                    string cellText = !string.IsNullOrEmpty(cellModel.Text) || string.IsNullOrEmpty(cellModel.Formula) 
                        ? cellModel.Text ?? "" 
                        : dict.NotApplicable;

                    Paragraph paragraph = migraCell.AddParagraph(cellText);

                    if (!string.IsNullOrEmpty(cellModel.ForeColor))
                    {
                        paragraph.Format.Font.Color = Color.Parse(cellModel.ForeColor);
                    }

                    // The same style name is applied both to the paragraph and to the cell.
                    styleManager.SetStyle(paragraph, cellModel.Style);
                    styleManager.SetStyle(migraCell, cellModel.Style);
                }
            }

            // The table is attached to the section only after all its rows are built.
            migraSection.Add(migraTable);
        }

        /// <summary>
        /// Generates report representation and saves it to the output stream.
        /// </summary>
        public void Render(Model.Document document, OutputOptions options, Stream outStream)
        {
            ArgumentNullException.ThrowIfNull(document, nameof(document));
            ArgumentNullException.ThrowIfNull(options, nameof(options));
            ArgumentNullException.ThrowIfNull(outStream, nameof(outStream));

            Document migraDocument = new();
            var migraSection = migraDocument.AddSection();
            LoadStyles(options.StyleSheet, migraDocument);
            SetStyles(migraDocument, migraSection, options);
            AppendPageNumbers(migraSection);
            AppendHeading(migraSection, document.Heading, document.Info);

            foreach (Model.Section section in document.Sections)
            {
                AppendSection(migraSection, section);
            }

            PdfDocumentRenderer renderer = new() { Document = migraDocument };
            renderer.RenderDocument();
            // Passing false to Save leaves outStream open for the caller.
            renderer.PdfDocument.Save(outStream, false);
        }
    }
}
