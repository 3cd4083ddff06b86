using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Element configuration.
    /// <para>Конфигурация элемента.</para>
    /// </summary>
    public class ElementConfig
    {
        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        public int CnlNum { get; set; }

        /// <summary>
        /// Gets or sets the channel index in the channel list.
        /// </summary>
        public int CnlIdx { get; set; } = -1;

        /// <summary>
        /// Gets or sets type of calculation.
        /// </summary>
        public CalcType CalcType { get; set; }

        /// <summary>
        /// Gets or sets the element value with the possibility of replacing fields of the form {CnlNum} and {CnlName}.
        /// </summary>
        public string Value { get; set; } = "";

        /// <summary>
        /// Gets the aggregation options.
        /// </summary>
        public AggregateOptions Aggregate { get; } = new AggregateOptions();

        /// <summary>
        /// Gets or sets the column style.
        /// </summary>
        public string ColumnStyle { get; set; } = "";

        /// <summary>
        /// Gets or sets the row style.
        /// </summary>
        public string RowStyle { get; set; } = "";

        /// <summary>
        /// Gets or sets the cell style.
        /// </summary>
        public string CellStyle { get; set; } = "";

        /// <summary>
        /// Gets or sets the parent element.
        /// </summary>
        public ElementConfig Parent { get; set; }

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        public virtual IEnumerable<ElementConfig> Children => null;

        /// <summary>
        /// Gets or sets some user data.
        /// </summary>
        /// <remarks>Used by the report builder.</remarks>
        public object Tag { get; set; }


        /// <summary>
        /// Gets the percolated integer property value.
        /// </summary>
        private int GetIntProperty(string propertyName, int defaultValue)
        {
            // Looks up the property by name on the runtime type, so it resolves on subclasses as
            // well. Casting to int also covers the CalcType enum.
            var property = GetType().GetProperty(propertyName) ??
                throw new ScadaException("Property not found.");

            ElementConfig elemConfig = this;
            int propValue = (int)property.GetValue(elemConfig);

            // Walks up through the parents while the value equals the default. If the root still
            // holds the default, that default is returned.
            while (propValue == defaultValue && elemConfig.Parent != null)
            {
                elemConfig = elemConfig.Parent;
                propValue = (int)property.GetValue(elemConfig);
            }

            return propValue;
        }

        /// <summary>
        /// Gets the percolated string property value.
        /// </summary>
        private string GetStringProperty(string propertyName, string defaultValue)
        {
            var property = GetType().GetProperty(propertyName) ??
                throw new ScadaException("Property not found.");

            ElementConfig elemConfig = this;
            string propValue = (string)property.GetValue(elemConfig);

            // Empty or null counts as unset; when the whole chain is unset, defaultValue is used.
            while (string.IsNullOrEmpty(propValue) && elemConfig.Parent != null)
            {
                elemConfig = elemConfig.Parent;
                propValue = (string)property.GetValue(elemConfig);
            }

            return ScadaUtils.FirstNonEmpty(propValue, defaultValue);
        }


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public virtual void LoadFromXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Current values serve as fallbacks, so a missing attribute keeps the existing CnlNum,
            // CnlIdx and CalcType. Value and the styles are overwritten.
            CnlNum = ScadaUtils.GetAttrAsInt(xmlElem, "cnlNum", CnlNum);
            CnlIdx = ScadaUtils.GetAttrAsInt(xmlElem, "cnlIdx", CnlIdx);
            CalcType = ScadaUtils.GetAttrAsEnum(xmlElem, "calcType", CalcType);
            Value = ScadaUtils.GetAttrAsString(xmlElem, "value");
            Aggregate.LoadFromXml(xmlElem);

            ColumnStyle = ScadaUtils.GetAttrAsString(xmlElem, "colStyle");
            RowStyle = ScadaUtils.GetAttrAsString(xmlElem, "rowStyle");
            CellStyle = ScadaUtils.GetAttrAsString(xmlElem, "cellStyle");
        }

        /// <summary>
        /// Recursively enumerates the child elements.
        /// </summary>
        public IEnumerable<ElementConfig> EnumerateChildren()
        {
            // Depth-first, pre-order: each element comes before its descendants.
            foreach (ElementConfig childElement in EnumerateRecursively(Children))
            {
                yield return childElement;
            }
        }

        /// <summary>
        /// Recursively enumerates the elements.
        /// </summary>
        private static IEnumerable<ElementConfig> EnumerateRecursively(IEnumerable<ElementConfig> elements)
        {
            if (elements != null)
            {
                foreach (ElementConfig element in elements)
                {
                    yield return element;

                    foreach (ElementConfig subElement in EnumerateRecursively(element.Children))
                    {
                        yield return subElement;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the percolated channel number.
        /// </summary>
        public int GetCnlNum()
        {
            return GetIntProperty(nameof(CnlNum), 0);
        }

        /// <summary>
        /// Gets the percolated channel index.
        /// </summary>
        public int GetCnlIdx()
        {
            return GetIntProperty(nameof(CnlIdx), -1);
        }

        /// <summary>
        /// Gets the percolated calculation type.
        /// </summary>
        public CalcType GetCalcType()
        {
            // An element whose CalcType is None, the unset value, inherits its parent's value.
            return (CalcType)GetIntProperty(nameof(CalcType), (int)CalcType.None);
        }

        /// <summary>
        /// Gets the percolated aggregation options.
        /// </summary>
        public AggregateOptions GetAggregate()
        {
            // Aggregates are ORed along the whole parent chain, so an option set on a group
            // applies to every element in it.
            AggregateOptions options = new();
            ElementConfig elemConfig = this;
            options.Merge(elemConfig.Aggregate);

            while (elemConfig.Parent != null)
            {
                elemConfig = elemConfig.Parent;
                options.Merge(elemConfig.Aggregate);
            }

            return options;
        }

        /// <summary>
        /// Gets the percolated column style.
        /// </summary>
        public string GetColumnStyle(string defaultStyle)
        {
            return GetStringProperty(nameof(ColumnStyle), defaultStyle);
        }

        /// <summary>
        /// Gets the percolated row style.
        /// </summary>
        public string GetRowStyle(string defaultStyle)
        {
            return GetStringProperty(nameof(RowStyle), defaultStyle);
        }

        /// <summary>
        /// Gets the percolated cell style.
        /// </summary>
        public string GetCellStyle(string defaultStyle)
        {
            return GetStringProperty(nameof(CellStyle), defaultStyle);
        }
    }
}
