/*
 * Reads an XML style sheet into named partial styles and per-style column widths and row heights,
 * then applies them to ClosedXML columns, rows and cells. Load must run before any SetStyle call,
 * because the three dictionaries it fills are the only state the SetStyle overloads read. Each
 * style keeps only the font, alignment and fill values that were given. After reading, Load
 * resolves BaseStyle chains by copying inherited values into each style, so that SetStyle only has
 * to apply values that are already set. Dictionaries are never cleared, so a second Load overlays
 * the first.
 */
using ClosedXML.Excel;
using Scada.Lang;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers;

/// <summary>
/// Manages styles used to render a report in Excel.
/// <para>Управляет стилями, используемыми при построении отчёта в Excel.</para>
/// </summary>
public class ExcelStyleManager
{
    /// <summary>
    /// A partial Excel style whose Font, Alignment and Fill stay null until a matching XML element
    /// or a merge supplies them. Null means "leave the target as is". BaseStyle is only a name, and
    /// only the manager's Load follows it.
    /// </summary>
    private class Style
    {
        public string Name { get; set; }
        public string BaseStyle { get; set; }
        public FontStyle Font { get; set; }
        public AlignmentStyle Alignment { get; set; }
        public FillStyle Fill { get; set; }
        
        /// <summary>
        /// Overlays the values found in the XML onto this object and never resets anything, so
        /// loading a second element with the same name keeps every value the second element leaves
        /// out.
        /// </summary>
        public void Load(XmlNode xmlNode)
        {
            var name = ScadaUtils.GetChildAsString(xmlNode, "Name");
            if (!string.IsNullOrEmpty(name))
                Name = name;
            
            var baseStyle = ScadaUtils.GetChildAsString(xmlNode, "BaseStyle");
            if (!string.IsNullOrEmpty(baseStyle))
                BaseStyle = baseStyle;
            
            var fontNode = xmlNode.SelectSingleNode("Font");
            if (fontNode != null)
            {
                // The font object is created only when a Font element exists, so Merge and ApplyTo
                // can still tell a missing font apart from one that was set.
                Font ??= new FontStyle();
                Font.Load(fontNode);
            }
            
            var alignmentNode = xmlNode.SelectSingleNode("Alignment");
            if (alignmentNode != null)
            {
                Alignment ??= new AlignmentStyle();
                Alignment.Load(alignmentNode);
            }
            
            var fillNode = xmlNode.SelectSingleNode("Fill");
            if (fillNode != null)
            {
                Fill ??= new FillStyle();
                Fill.Load(fillNode);
            }
        }

        /// <summary>
        /// Fills only the parts this style lacks, so its own values win. For example, if this style
        /// has Bold true and the other has Bold false and Size 10, the result is Bold true and Size
        /// 10. Name and BaseStyle are not copied.
        /// </summary>
        public void Merge(Style otherStyle)
        {
            if (otherStyle == null)
                return;

            if (otherStyle.Font != null)
            {
                Font ??= new FontStyle();
                Font.Merge(otherStyle.Font);
            }

            if (otherStyle.Alignment != null)
            {
                Alignment ??= new AlignmentStyle();
                Alignment.Merge(otherStyle.Alignment);
            }

            if (otherStyle.Fill != null)
            {
                Fill ??= new FillStyle();
                Fill.Merge(otherStyle.Fill);
            }
        }

        /// <summary>
        /// Writes only the set values onto the ClosedXML style, so unset parts keep what the target
        /// already had.
        /// </summary>
        public void ApplyTo(IXLStyle style)
        {
            Font?.ApplyTo(style.Font);
            Alignment?.ApplyTo(style.Alignment);
            Fill?.ApplyTo(style.Fill);
        }
    }

    /// <summary>
    /// Font settings where null means "inherit or leave as is"; Load parses Size invariantly, like
    /// the widths and heights, and throws on bad text.
    /// </summary>
    private class FontStyle
    {
        public string Name { get; set; }
        public double? Size { get; set; }
        public XLColor Color { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public XLFontUnderlineValues? Underline { get; set; }

        public void Load(XmlNode xmlNode)
        {
            var name = ScadaUtils.GetChildAsString(xmlNode, "Name");
            if (!string.IsNullOrEmpty(name))
                Name = name;
            
            var size = ScadaUtils.GetChildAsString(xmlNode, "Size");
            if (!string.IsNullOrEmpty(size))
                Size = double.Parse(size, System.Globalization.CultureInfo.InvariantCulture);
            
            var color = ScadaUtils.GetChildAsString(xmlNode, "Color");
            if (!string.IsNullOrEmpty(color))
                Color = BuilderUtils.ParseExcelColor(color);
            
            var bold = ScadaUtils.GetChildAsString(xmlNode, "Bold");
            if (!string.IsNullOrEmpty(bold))
                Bold = bool.Parse(bold);
            
            var italic = ScadaUtils.GetChildAsString(xmlNode, "Italic");
            if (!string.IsNullOrEmpty(italic))
                Italic = bool.Parse(italic);
            
            var underline = ScadaUtils.GetChildAsString(xmlNode, "Underline");
            if (!string.IsNullOrEmpty(underline))
                Underline = Enum.Parse<XLFontUnderlineValues>(underline);
        }

        public void Merge(FontStyle otherStyle)
        {
            if (otherStyle == null)
                return;

            // Each value is taken from the other font only while it is still null here, so a value
            // set earlier, including false, is kept.
            Name ??= otherStyle.Name;
            Size ??= otherStyle.Size;
            Color ??= otherStyle.Color;
            Bold ??= otherStyle.Bold;
            Italic ??= otherStyle.Italic;
            Underline ??= otherStyle.Underline;
        }

        public void ApplyTo(IXLFont font)
        {
            if (Name != null)
                font.FontName = Name;
            if (Size.HasValue)
                font.FontSize = Size.Value;
            if (Color != null)
                font.FontColor = Color;
            if (Bold.HasValue)
                font.Bold = Bold.Value;
            if (Italic.HasValue)
                font.Italic = Italic.Value;
            if (Underline.HasValue)
                font.Underline = Underline.Value;
        }
    }

    private class AlignmentStyle
    {
        public XLAlignmentVerticalValues? Vertical { get; set; }
        public XLAlignmentHorizontalValues? Horizontal { get; set; }

        public void Load(XmlNode xmlNode)
        {
            var vertical = ScadaUtils.GetChildAsString(xmlNode, "Vertical");
            if (!string.IsNullOrEmpty(vertical))
                Vertical = Enum.Parse<XLAlignmentVerticalValues>(vertical);
            
            var horizontal = ScadaUtils.GetChildAsString(xmlNode, "Horizontal");
            if (!string.IsNullOrEmpty(horizontal))
                Horizontal = Enum.Parse<XLAlignmentHorizontalValues>(horizontal);
        }
        
        public void Merge(AlignmentStyle otherStyle)
        {
            if (otherStyle == null)
                return;

            Vertical ??= otherStyle.Vertical;
            Horizontal ??= otherStyle.Horizontal;
        }

        public void ApplyTo(IXLAlignment alignment)
        {
            if (Horizontal.HasValue)
                alignment.Horizontal = Horizontal.Value;
            if (Vertical.HasValue)
                alignment.Vertical = Vertical.Value;
        }
    }

    private class FillStyle
    {
        public XLColor BackgroundColor { get; set; }
        
        public void Load(XmlNode xmlNode)
        {
            var backgroundColor = ScadaUtils.GetChildAsString(xmlNode, "BackgroundColor");
            if (!string.IsNullOrEmpty(backgroundColor))
                BackgroundColor = BuilderUtils.ParseExcelColor(backgroundColor);
        }

        public void Merge(FillStyle otherStyle)
        {
            if (otherStyle == null)
                return;

            BackgroundColor ??= otherStyle.BackgroundColor;
        }

        public void ApplyTo(IXLFill fill)
        {
            if (BackgroundColor != null)
                fill.BackgroundColor = BackgroundColor;
        }
    }
    
    
    /// <summary>
    /// An entry with -1 means the style was listed with an empty value; SetStyle then sets no width
    /// or height for it.
    /// </summary>
    private readonly Dictionary<string, double> columnWidths;  // the column widths by styles
    private readonly Dictionary<string, double> rowHeights;    // the row heights by styles
    private readonly Dictionary<string, Style> styleDict;      // the styles by names


    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public ExcelStyleManager()
    {
        columnWidths = new Dictionary<string, double>();
        rowHeights = new Dictionary<string, double>();
        styleDict = new Dictionary<string, Style>();
    }


    /// <summary>
    /// Loads the Excel styles from the specified file.
    /// </summary>
    public void Load(string fileName)
    {
        try
        {
            // This exception is raised inside the try block, so a missing file is also reported
            // through the ScadaException below.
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

                    // Entries without a style attribute are skipped. A repeated style replaces the
                    // earlier value. A value that is not an invariant number makes Load fail.
                    if (!string.IsNullOrEmpty(style))
                    {
                        if (string.IsNullOrEmpty(value))
                            columnWidths[style] = -1;
                        else
                            columnWidths[style] = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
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

                    if (!string.IsNullOrEmpty(style))
                    {
                        if (string.IsNullOrEmpty(value))
                            rowHeights[style] = -1;
                        else
                            rowHeights[style] = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // load styles
            XmlNode stylesNode = rootElem.SelectSingleNode("Styles");

            if (stylesNode != null)
            {
                // Holds the styles read from this file in document order. Only these go through
                // the base-style pass below, and a name that appears twice is added twice.
                List<Style> styles = [];

                foreach (XmlElement styleElem in stylesNode.SelectNodes("Style"))
                {
                    string name = ScadaUtils.GetChildAsString(styleElem, "Name");

                    if (!string.IsNullOrEmpty(name))
                    {
                        // A repeated name, either within this file or from an earlier Load, reuses
                        // the stored object, so its values are overlaid instead of replaced.
                        if (!styleDict.TryGetValue(name, out Style style))
                        {
                            style = new Style { Name = name };
                            styleDict[name] = style;
                        }
                        
                        style.Load(styleElem);
                        styles.Add(style);
                    }
                }

                // merge styles using base styles 
                foreach (Style style in styles)
                {
                    // Guards against cycles. With A based on B and B based on A, the walk from A
                    // merges B, then A, and stops when B is seen a second time.
                    HashSet<string> processedBaseStyles = [];
                    Style currentStyle = style;

                    // The walk also stops at a missing base name or a name that is not in the
                    // dictionary.
                    while (!string.IsNullOrEmpty(currentStyle.BaseStyle)
                           && styleDict.TryGetValue(currentStyle.BaseStyle, out Style baseStyle)
                           && processedBaseStyles.Add(currentStyle.BaseStyle))
                    {
                        // Values are merged into the starting style, not into currentStyle.
                        // Because Merge fills only gaps, nearer ancestors win: with A based on B
                        // and B based on C, a size set in B beats one set in C.
                        style.Merge(baseStyle);
                        currentStyle = baseStyle;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Every failure, including the parse errors above, is rethrown with a localized
            // prefix, and the original exception is kept as the inner exception.
            throw new ScadaException(string.Format(Locale.IsRussian ?
                "Ошибка при загрузке стилей Excel: {0}" :
                "Error loading Excel styles: {0}", ex.Message), ex);
        }
    }
    
    /// <summary>
    /// Sets the cell column style.
    /// </summary>
    public void SetStyle(IXLColumn column, ICollection<string> styleNames)
    {
        ArgumentNullException.ThrowIfNull(column, nameof(column));
        ArgumentNullException.ThrowIfNull(styleNames, nameof(styleNames));
        
        // Stays null when no name matches a stored style, and in that case the column style is not
        // touched at all.
        Style mergedStyle = null;
        double maxColumnWidth = -1;
        
        foreach (string styleName in styleNames)
        {
            if (string.IsNullOrEmpty(styleName))
                continue;
            
            if (styleDict.TryGetValue(styleName, out Style style))
            {
                // A fresh Style receives the merged values, so the stored styles stay unchanged.
                // Names earlier in the collection win on conflicts.
                mergedStyle ??= new Style();
                mergedStyle.Merge(style);
            }
            
            // Uses the largest known width among the names. For example, widths 20 and 30 give 30.
            // A -1 entry never beats the starting -1, so it sets no width.
            if (columnWidths.TryGetValue(styleName, out double columnWidth) &&
                columnWidth > maxColumnWidth)
            {
                maxColumnWidth = columnWidth;
            }
        }
        
        mergedStyle?.ApplyTo(column.Style);
        
        if (maxColumnWidth >= 0)
            column.Width = maxColumnWidth;
    }

    /// <summary>
    /// Sets the cell row style.
    /// </summary>
    public void SetStyle(IXLRow row, string styleName)
    {
        ArgumentNullException.ThrowIfNull(row, nameof(row));
        
        if (!string.IsNullOrEmpty(styleName))
        {
            // Style and height are looked up separately, so a name that is only listed under
            // RowHeights still sets the height.
            if (styleDict.TryGetValue(styleName, out Style style))
                style.ApplyTo(row.Style);

            if (rowHeights.TryGetValue(styleName, out double rowHeight) && rowHeight >= 0)
                row.Height = rowHeight;
        }
    }

    /// <summary>
    /// Sets the cell style.
    /// </summary>
    public void SetStyle(IXLCell cell, string styleName)
    {
        ArgumentNullException.ThrowIfNull(cell, nameof(cell));
        
        // Cells receive only the style and never a width or height, and unknown names are ignored.
        if (!string.IsNullOrEmpty(styleName) && styleDict.TryGetValue(styleName, out Style style))
        {
            style.ApplyTo(cell.Style);
        }
    }
}
