/*
 * Writes a document model into an Excel workbook. Render loads the default and optional custom
 * style sheets, then writes the heading, info and each section from the top down, passing one cell
 * cursor by reference so every Append method writes at the cursor and leaves it on the next free
 * row. While tables are written, column styles are collected per worksheet in columnTags and
 * applied only when that worksheet is finished: before a page break opens a new sheet, and at the
 * end. columnTags is null until Render creates it, so the Append methods work only during Render.
 */
using ClosedXML.Excel;
using Scada.Lang;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using System.Globalization;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers
{
    /// <summary>
    /// Represent an Excel report renderer.
    /// <para>Представляет отрисовщик отчёта Excel.</para>
    /// </summary>
    public class ElasticExcelRenderer : IElasticReportRenderer
    {
        /// <summary>
        /// Represents the column tag.
        /// </summary>
        private class ColumnTag
        {
            /// <summary>
            /// Gets the column number.
            /// </summary>
            public int ColumnNumber { get; init; }

            /// <summary>
            /// Gets a list of style names to be applied to the column.
            /// </summary>
            public List<string> StyleNames { get; } = [];
        }

        /// <summary>
        /// Represents the template directory.
        /// </summary>
        private readonly string templateDir;
        /// <summary>
        /// Represents the Excel style manager.
        /// </summary>
        private readonly ExcelStyleManager styleManager;
        /// <summary>
        /// Represents the localization dictionary.
        /// </summary>
        private readonly dynamic dict;
        /// <summary>
        /// Represents the column tags.
        /// </summary>
        private SortedDictionary<int, ColumnTag> columnTags;


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ElasticExcelRenderer(string templateDir)
        {
            // Style sheets are loaded from this directory on every render.
            this.templateDir = templateDir ??
                throw new ArgumentNullException(nameof(templateDir));
            styleManager = new ExcelStyleManager();
            dict = Locale.GetDictionary(BuilderUtils.DictionaryKey);
            // AddColumnStyle would throw on this null until Render assigns a collection.
            columnTags = null;
        }


        /// <summary>
        /// Loads the styles from the style sheet files.
        /// </summary>
        private void LoadStyles(string customStyleSheet)
        {
            // default styles
            styleManager.Load(Path.Combine(templateDir, "ExcelStyleDefault.xml"));

            // custom styles
            if (!string.IsNullOrEmpty(customStyleSheet))
            {
                // For example, a StyleSheet value of "Dark" loads ExcelStyleDark.xml, after the
                // default sheet has been loaded.
                styleManager.Load(Path.Combine(templateDir, 
                    "ExcelStyle" + customStyleSheet + ".xml"));
            }
        }
        
        /// <summary>
        /// Adds a new worksheet to the workbook.
        /// </summary>
        private IXLWorksheet AddWorksheet(XLWorkbook workbook)
        {
            // The number is one more than the existing sheet count, so the first sheet gets 1 and
            // the sheet opened by the first page break gets 2; the pattern comes from the
            // localization dictionary.
            string worksheetName = 
                string.Format(dict.WorksheetName, workbook.Worksheets.Count + 1);
            return workbook.Worksheets.Add(worksheetName);
        }

        /// <summary>
        /// Appends the report heading.
        /// </summary>
        private void AppendHeading(ref IXLCell currentCell, string heading, string info)
        {
            // Heading and info are each optional; an empty heading leaves the cursor in place, so
            // info starts on the first row.
            if (!string.IsNullOrEmpty(heading))
            {
                currentCell.Value = heading;
                styleManager.SetStyle(currentCell.WorksheetRow(), ElemStyle.HeadingRow);
                styleManager.SetStyle(currentCell, ElemStyle.HeadingCell);
                currentCell = currentCell.CellBelow();
            }

            if (!string.IsNullOrEmpty(info))
            {
                // Each info line gets its own row; text using other line endings than
                // Environment.NewLine stays in one cell.
                foreach (string line in info.Split(Environment.NewLine))
                {
                    currentCell.Value = line;
                    styleManager.SetStyle(currentCell.WorksheetRow(), ElemStyle.InfoRow);
                    styleManager.SetStyle(currentCell, ElemStyle.InfoCell);
                    currentCell = currentCell.CellBelow();
                }
            }
        }

        /// <summary>
        /// Appends the report section.
        /// </summary>
        private void AppendSection(ref IXLCell currentCell, Section sectionModel)
        {
            // When hidden, the table starts directly at the cursor; when visible, the subheading
            // is written even if empty.
            if (sectionModel.Options.SubheadingVisible)
            {
                AppendSubheading(ref currentCell, sectionModel.Options.Subheading);
            }

            AppendTable(ref currentCell, sectionModel.Table);
        }

        /// <summary>
        /// Appends the section subheading.
        /// </summary>
        private void AppendSubheading(ref IXLCell currentCell, string subheading)
        {
            currentCell.Value = subheading;
            styleManager.SetStyle(currentCell.WorksheetRow(), ElemStyle.SubheadingRow);
            styleManager.SetStyle(currentCell, ElemStyle.SubheadingCell);
            currentCell = currentCell.CellBelow();
        }

        /// <summary>
        /// Appends the section table.
        /// </summary>
        private void AppendTable(ref IXLCell currentCell, Table tableModel)
        {
            // The bounds start at the cursor and grow as rows are written; they are used only for
            // the border range.
            int minRowNum = currentCell.Address.RowNumber;
            int minColNum = currentCell.Address.ColumnNumber;
            int maxRowNum = minRowNum;
            int maxColNum = minColNum;

            // append column ranges to set widths
            int reportColIndex = minColNum;
            // Column styles are registered from the cursor's column onward, e.g. cursor in column
            // 1 with three columns registers 1, 2 and 3; tables on the same sheet that reuse those
            // numbers add to the same tag.
            for (int colIndex = 0, colCount = tableModel.Columns.Count;
                colIndex < colCount; colIndex++)
            {
                AddColumnStyle(reportColIndex, tableModel.Columns[colIndex].Style);
                reportColIndex++;
            }

            // append rows
            foreach (Row rowModel in tableModel.Rows)
            {
                // The row style is applied to the whole worksheet row under the cursor.
                IXLRow excelRow = currentCell.WorksheetRow();
                styleManager.SetStyle(excelRow, rowModel.Style);
                IXLCell lastCell = null;

                // append cells
                for (int colIndex = 0, colCount = rowModel.Cells.Count;
                    colIndex < colCount; colIndex++)
                {
                    Cell cellModel = rowModel.Cells[colIndex];
                    // A non-negative Index is a zero-based column; otherwise the cell's position
                    // in the list is used. Both count from column 1, not from the cursor: Index 2
                    // goes to column 3, and Index -1 at position 0 goes to column 1.
                    IXLCell excelCell = excelRow.Cell(cellModel.Index >= 0 ? 
                        cellModel.Index + 1 : colIndex + 1);

                    // merge cells
                    if (cellModel.ColSpan > 1 || cellModel.RowSpan > 1)
                    {
                        // The merged block extends ColSpan columns right and RowSpan rows down
                        // from this cell.
                        GetRange(excelCell, cellModel).Merge();
                    }

                    // append content cells
                    if (string.IsNullOrEmpty(cellModel.Formula))
                    {
                        // Text marked as a number is parsed with the invariant culture; text that
                        // does not parse throws a FormatException.
                        excelCell.Value = cellModel.IsNumber
                            ? double.Parse(cellModel.Text, CultureInfo.InvariantCulture)
                            : cellModel.Text;
                    }
                    else
                    {
                        // R1C1 references are relative to this cell.
                        excelCell.FormulaR1C1 = cellModel.Formula;
                    }

                    // apply styles
                    styleManager.SetStyle(excelCell, cellModel.Style);

                    // A leading '#' is read as an HTML color, anything else as a color name; null
                    // or empty yields null and the styled font color stays.
                    if (BuilderUtils.ParseExcelColor(cellModel.ForeColor) is { } fontColor)
                    {
                        excelCell.Style.Font.FontColor = fontColor;
                    }

                    lastCell = excelCell;
                }

                // remember the maximum column and row numbers
                if (lastCell != null)
                {
                    // For a merged cell the bottom-right corner counts, so cell D10 with ColSpan 2
                    // and RowSpan 3 extends the bounds to row 12, column 5. Only the last cell in
                    // the list is checked.
                    if (lastCell.IsMerged())
                    {
                        lastCell = lastCell.MergedRange().LastCell();
                    }

                    maxRowNum = Math.Max(maxRowNum, lastCell.Address.RowNumber);
                    maxColNum = Math.Max(maxColNum, lastCell.Address.ColumnNumber);
                }

                // move to next row
                currentCell = currentCell.CellBelow();
            }
            
            // explicitly set table borders
            if (tableModel.Border)
            {
                // With no rows the range is just the starting cell.
                IXLRange tableRange = currentCell.Worksheet.Range(
                    minRowNum, minColNum, maxRowNum, maxColNum);
                tableRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                tableRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            }
        }

        /// <summary>
        /// Adds a new style to the column with the specified number.
        /// </summary>
        private void AddColumnStyle(int columnNumber, string styleName)
        {
            // Empty style names are ignored, so a column gets a tag only when it has at least one
            // style.
            if (!string.IsNullOrEmpty(styleName))
            {
                if (!columnTags.TryGetValue(columnNumber, out ColumnTag columnTag))
                {
                    columnTag = new ColumnTag { ColumnNumber = columnNumber };
                    columnTags.Add(columnNumber, columnTag);
                }

                columnTag.StyleNames.Add(styleName);
            }
        }

        /// <summary>
        /// Applies styles to the columns.
        /// </summary>
        private void ApplyColumnStyles(IXLWorksheet worksheet)
        {
            // The sorted dictionary applies columns in ascending order, each with all its style
            // names in the order they were added.
            foreach (ColumnTag columnTag in columnTags.Values)
            {
                IXLColumn column = worksheet.Column(columnTag.ColumnNumber);
                styleManager.SetStyle(column, columnTag.StyleNames);
            }
        }

        /// <summary>
        /// Gets a range starting from the specified cell.
        /// </summary>
        private static IXLRange GetRange(IXLCell xlCell, Cell cellModel)
        {
            // For example, ColSpan 3 and RowSpan 2 from B5 gives the range B5:D6.
            IXLCell lastCell = xlCell;

            if (cellModel.ColSpan > 1)
            {
                lastCell = lastCell.CellRight(cellModel.ColSpan - 1);
            }

            if (cellModel.RowSpan > 1)
            {
                lastCell = lastCell.CellBelow(cellModel.RowSpan - 1);
            }

            return xlCell.Worksheet.Range(xlCell, lastCell);
        }


        /// <summary>
        /// Renders the document to Excel stream.
        /// </summary>
        public void Render(Document document, OutputOptions options, Stream outStream)
        {
            ArgumentNullException.ThrowIfNull(document, nameof(document));
            ArgumentNullException.ThrowIfNull(options, nameof(options));
            ArgumentNullException.ThrowIfNull(outStream, nameof(outStream));

            // Styles must be loaded before any Append call applies them.
            LoadStyles(options.StyleSheet);
            using XLWorkbook workbook = new();
            IXLWorksheet worksheet = AddWorksheet(workbook);
            IXLCell currentCell = worksheet.FirstCell();
            // A fresh collection for each render, so column styles from an earlier call are not
            // applied again.
            columnTags = [];

            AppendHeading(ref currentCell, document.Heading, document.Info);

            foreach (Section sectionModel in document.Sections)
            {
                // A page break becomes a new worksheet; pending column styles go to the finished
                // sheet and are reset so they do not carry over.
                if (sectionModel.Options.PrependPageBreak)
                {
                    ApplyColumnStyles(worksheet);
                    columnTags = [];

                    worksheet = AddWorksheet(workbook);
                    // The new sheet starts at its first cell, and the heading is not repeated
                    // there.
                    currentCell = worksheet.FirstCell();
                }

                AppendSection(ref currentCell, sectionModel);
            }

            // The last sheet's column styles are applied only here, as the loop never reaches
            // them.
            ApplyColumnStyles(worksheet);
            workbook.SaveAs(outStream);
        }
    }
}
