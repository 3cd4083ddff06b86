namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Options of aggregating for cells and columns.
    /// <para>Опции агрегирования для ячеек и столбцов.</para>
    /// </summary>
    public class AggregateOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to calculate the sum of cell values.
        /// </summary>
        public bool CalcSum { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to calculate the average of cell values.
        /// </summary>
        public bool CalcAvg { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to calculate the minimum of cell values.
        /// </summary>
        public bool CalcMin { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to calculate the maximum of cell values.
        /// </summary>
        public bool CalcMax { get; set; }

        /// <summary>
        /// Gets a value indicating whether no aggregate functions are selected.
        /// </summary>
        public bool IsEmpty =>
            !CalcSum && !CalcAvg && !CalcMin && !CalcMax;

        /// <summary>
        /// Gets a value indicating whether the aggregate function is selected.
        /// </summary>
        public bool GetOption(AggregateFunc aggregateFunc)
        {
            // Functions not listed here are never selected.
            return aggregateFunc switch
            {
                AggregateFunc.Sum => CalcSum,
                AggregateFunc.Avg => CalcAvg,
                AggregateFunc.Min => CalcMin,
                AggregateFunc.Max => CalcMax,
                _ => false
            };
        }

        /// <summary>
        /// Merges the aggregation options.
        /// </summary>
        public void Merge(AggregateOptions options)
        {
            // OR-merge: an option that is already on is never switched off.
            ArgumentNullException.ThrowIfNull(options, nameof(options));

            CalcSum = CalcSum || options.CalcSum;
            CalcAvg = CalcAvg || options.CalcAvg;
            CalcMin = CalcMin || options.CalcMin;
            CalcMax = CalcMax || options.CalcMax;
        }

        /// <summary>
        /// Loads the options from the XML element.
        /// </summary>
        public void LoadFromXml(System.Xml.XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Every flag is overwritten, so a reload resets any option that is missing from the
            // element.
            CalcSum = ScadaUtils.GetAttrAsBool(xmlElem, "calcSum");
            CalcAvg = ScadaUtils.GetAttrAsBool(xmlElem, "calcAvg");
            CalcMin = ScadaUtils.GetAttrAsBool(xmlElem, "calcMin");
            CalcMax = ScadaUtils.GetAttrAsBool(xmlElem, "calcMax");
        }

        /// <summary>
        /// Merges the aggregation options.
        /// </summary>
        public static AggregateOptions Merge(IEnumerable<AggregateOptions> aggregates)
        {
            // An empty sequence yields options with nothing selected.
            AggregateOptions options = new();

            foreach (AggregateOptions aggregateOptions in aggregates)
            {
                options.Merge(aggregateOptions);
            }

            return options;
        }
    }
}
