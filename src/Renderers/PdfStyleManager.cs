/*
 * Reads an XML style sheet into MigraDoc styles that are registered in the given document, and
 * also into per-style column widths and row heights kept as Units. It then assigns those styles by
 * name to paragraphs, table columns, rows and cells. Load must run first, with the document that
 * will be rendered, because SetStyle only sets names that Load has registered there. Each new
 * style is based on Normal. Paragraph shading is copied by hand from a base style, because the row
 * and cell SetStyle overloads read the shading color straight from the stored style object.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using Scada.Lang;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers;

/// <summary>
/// Manages styles used to render a report in PDF.
/// <para>Управляет стилями, используемыми при построении отчёта в PDF.</para>
/// </summary>
public class PdfStyleManager
{
    /// <summary>
    /// Entries without a value are never stored, so every Unit in these dictionaries was parsed
    /// from text.
    /// </summary>
    private readonly Dictionary<string, Unit> columnWidths;  // the column widths by styles
    private readonly Dictionary<string, Unit> rowHeights;    // the row heights by styles
    private readonly Dictionary<string, Style> styleDict;    // the styles by names
    
    
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public PdfStyleManager()
    {
        columnWidths = new Dictionary<string, Unit>();
        rowHeights = new Dictionary<string, Unit>();
        styleDict = new Dictionary<string, Style>();
    }


    /// <summary>
    /// Loads a style from an XML element.
    /// </summary>
    private static void LoadStyle(XmlNode xmlNode, Style style)
    {
        try
        {
            // Only the base style name is assigned here. The XML order does not matter for this
            // assignment, but it does matter for the shading copy in Load.
            var baseStyle = ScadaUtils.GetChildAsString(xmlNode, "BaseStyle");
            if (!string.IsNullOrEmpty(baseStyle))
                style.BaseStyle = baseStyle;
            
            var fontNode = xmlNode.SelectSingleNode("Font");
            if (fontNode != null)
                LoadFont(fontNode, style.Font);
            
            var paragraphFormat = xmlNode.SelectSingleNode("ParagraphFormat");
            if (paragraphFormat != null)
                LoadParagraphFormat(paragraphFormat, style.ParagraphFormat);
        }
        catch (Exception ex)
        {
            throw new ScadaException(string.Format(Locale.IsRussian ?
                    "Ошибка при загрузке стиля \"{0}\": {1}" :
                    "Error loading style \"{0}\": {1}", style.Name, ex.Message), ex);
        }
    }
    
    /// <summary>
    /// Loads a font from an XML element.
    /// </summary>
    private static void LoadFont(XmlNode xmlNode, Font font)
    {
        var name = ScadaUtils.GetChildAsString(xmlNode, "Name");
        if (!string.IsNullOrEmpty(name))
            font.Name = name;
        
        var size = ScadaUtils.GetChildAsString(xmlNode, "Size");
        if (!string.IsNullOrEmpty(size))
            font.Size = Unit.Parse(size);
        
        var color = ScadaUtils.GetChildAsString(xmlNode, "Color");
        if (!string.IsNullOrEmpty(color))
            font.Color = Color.Parse(color);
        
        var bold = ScadaUtils.GetChildAsString(xmlNode, "Bold");
        if (!string.IsNullOrEmpty(bold))
            font.Bold = bool.Parse(bold);
        
        var italic = ScadaUtils.GetChildAsString(xmlNode, "Italic");
        if (!string.IsNullOrEmpty(italic))
            font.Italic = bool.Parse(italic);
        
        var underline = ScadaUtils.GetChildAsString(xmlNode, "Underline");
        if (!string.IsNullOrEmpty(underline))
            font.Underline = Enum.Parse<Underline>(underline);
    }

    /// <summary>
    /// Loads a paragraph format from an XML element.
    /// </summary>
    private static void LoadParagraphFormat(XmlNode xmlNode, ParagraphFormat paragraphFormat)
    {
        var alignment = ScadaUtils.GetChildAsString(xmlNode, "Alignment");
        if (!string.IsNullOrEmpty(alignment))
            paragraphFormat.Alignment = Enum.Parse<ParagraphAlignment>(alignment);
        
        var spaceBefore = ScadaUtils.GetChildAsString(xmlNode, "SpaceBefore");
        if (!string.IsNullOrEmpty(spaceBefore))
            paragraphFormat.SpaceBefore = Unit.Parse(spaceBefore);
        
        var spaceAfter = ScadaUtils.GetChildAsString(xmlNode, "SpaceAfter");
        if (!string.IsNullOrEmpty(spaceAfter))
            paragraphFormat.SpaceAfter = Unit.Parse(spaceAfter);
        
        var lineSpacing = ScadaUtils.GetChildAsString(xmlNode, "LineSpacing");
        if (!string.IsNullOrEmpty(lineSpacing))
            paragraphFormat.LineSpacing = Unit.Parse(lineSpacing);
        
        var shading = ScadaUtils.GetChildAsString(xmlNode, "Shading");
        // Shading is the color that Load may pass on to derived styles and that SetStyle copies
        // onto rows and cells.
        if (!string.IsNullOrEmpty(shading))
            paragraphFormat.Shading.Color = Color.Parse(shading);
    }
    

    /// <summary>
    /// Loads the styles from the specified file.
    /// </summary>
    public void Load(string fileName, Document migraDocument)
    {
        try
        {
            // This exception is raised inside the try block, so it also reaches the caller as a
            // ScadaException.
            if (!File.Exists(fileName))
                throw new FileNotFoundException(string.Format(CommonPhrases.NamedFileNotFound, fileName));

            XmlDocument xmlDoc = new();
            xmlDoc.Load(fileName);
            XmlElement rootElem = xmlDoc.DocumentElement;

            // load columns widths
            XmlNode columnWidthsNode = rootElem.SelectSingleNode("ColumnWidths");

            if (columnWidthsNode != null)
            {
                foreach (XmlElement columnWidthElem in columnWidthsNode.SelectNodes("ColumnWidth"))
                {
                    string style = ScadaUtils.GetAttrAsString(columnWidthElem, "style");
                    string value = ScadaUtils.GetAttrAsString(columnWidthElem, "value");

                    // Unlike the Excel manager, an empty value is skipped instead of being stored
                    // as a marker. A repeated style replaces the earlier width.
                    if (!string.IsNullOrEmpty(style) && !string.IsNullOrEmpty(value))
                        columnWidths[style] = Unit.Parse(value);
                }
            }

            // load rows height
            XmlNode rowHeightsNode = rootElem.SelectSingleNode("RowHeights");

            if (rowHeightsNode != null)
            {
                foreach (XmlElement rowHeightElem in rowHeightsNode.SelectNodes("RowHeight"))
                {
                    string style = ScadaUtils.GetAttrAsString(rowHeightElem, "style");
                    string value = ScadaUtils.GetAttrAsString(rowHeightElem, "value");

                    if (!string.IsNullOrEmpty(style) && !string.IsNullOrEmpty(value))
                        rowHeights[style] = Unit.Parse(value);
                }
            }
            
            // load styles
            XmlNode stylesNode = rootElem.SelectSingleNode("Styles");

            if (stylesNode != null)
            {
                foreach (XmlElement styleElem in stylesNode.SelectNodes("Style"))
                {
                    string name = ScadaUtils.GetChildAsString(styleElem, "Name");

                    if (!string.IsNullOrEmpty(name))
                    {
                        // A style with a name seen before, in this file or in an earlier Load, is
                        // reused, so it is added to the MigraDoc document only once and its values
                        // are overlaid.
                        if (!styleDict.TryGetValue(name, out Style style))
                        {
                            style = new Style(name, StyleNames.Normal);
                            styleDict[name] = style;
                            migraDocument.Styles.Add(style);
                        }

                        LoadStyle(styleElem, style);

                        // The base is found only if it was defined earlier, in this file or in a
                        // previous Load. Only one level is copied, but a base processed earlier
                        // already holds the shading inherited from its own base.
                        if (!string.IsNullOrEmpty(style.BaseStyle) &&
                            styleDict.TryGetValue(style.BaseStyle, out Style baseStyle))
                        {
                            // The base shading fills only a style without a shading of its own.
                            if (style.ParagraphFormat.Shading.Color == Color.Empty &&
                                baseStyle.ParagraphFormat.Shading.Color != Color.Empty)
                                style.ParagraphFormat.Shading.Color = baseStyle.ParagraphFormat.Shading.Color;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new ScadaException(string.Format(Locale.IsRussian ?
                "Ошибка при загрузке PDF-стилей: {0}" :
                "Error loading PDF styles: {0}", ex.Message), ex);
        }
    }
    
    /// <summary>
    /// Sets the paragraph style.
    /// </summary>
    public void SetStyle(Paragraph paragraph, string styleName)
    {
        ArgumentNullException.ThrowIfNull(paragraph, nameof(paragraph));
        
        // Unknown names leave the paragraph's current style unchanged.
        if (!string.IsNullOrEmpty(styleName) && styleDict.ContainsKey(styleName))
            paragraph.Style = styleName;
    }

    /// <summary>
    /// Sets the column style.
    /// </summary>
    public void SetStyle(Column column, string styleName)
    {
        ArgumentNullException.ThrowIfNull(column, nameof(column));
        
        if (!string.IsNullOrEmpty(styleName))
        {
            if (styleDict.ContainsKey(styleName))
                column.Style = styleName;

            // The width is looked up separately from the style, so a name listed only under
            // ColumnWidths still sets the width.
            if (columnWidths.TryGetValue(styleName, out Unit width))
                column.Width = width;
        }
    }

    /// <summary>
    /// Sets the row style.
    /// </summary>
    public void SetStyle(Row row, string styleName)
    {
        ArgumentNullException.ThrowIfNull(row, nameof(row));
        
        if (!string.IsNullOrEmpty(styleName))
        {
            if (styleDict.TryGetValue(styleName, out Style style))
            {
                row.Style = styleName;
                // The row shading is copied from the style object, and it can be Color.Empty when
                // no shading was loaded or inherited.
                row.Shading.Color = style.ParagraphFormat.Shading.Color;
            }

            if (rowHeights.TryGetValue(styleName, out Unit height))
                row.Height = height;
        }
    }

    /// <summary>
    /// Sets the cell style.
    /// </summary>
    public void SetStyle(Cell cell, string styleName)
    {
        ArgumentNullException.ThrowIfNull(cell, nameof(cell));
        
        if (!string.IsNullOrEmpty(styleName) && styleDict.TryGetValue(styleName, out Style style))
        {
            // Besides the style name and shading, each styled cell is centered vertically. A cell
            // with an unknown style name keeps its defaults.
            cell.Style = styleName;
            cell.Shading.Color = style.ParagraphFormat.Shading.Color;
            cell.VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
