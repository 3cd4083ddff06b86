/*
 * Provides the steps shared by section builders whose table elements are bound to channels.
 * InitElementTags must run first: it resolves each config's channel into an ElementTag stored on
 * the config's Tag, and every later helper reads that tag, treating configs without one as
 * unbound. ExtractChannelNumbers gathers the channel numbers, and FillTrendIndexes maps each
 * element to its position among them. The AddHeaderColumns overloads emit table columns and header
 * cells, and AddTotalCells writes the totals accumulated in each tag together with a column total
 * formula.
 */
using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// Builds sections whose table cells map to measurement channels; each element config gets
    /// an ElementTag that carries its resolved channel, running totals and trend index.
    /// <para>Отчёт о данных, в котором данные отображаются по элементам.</para>
    /// </summary>
    public abstract class XDataSectionBuilder : SectionBuilder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public XDataSectionBuilder(BuilderContext builderContext)
            : base(builderContext)
        {
        }

        /// <summary>
        /// Per-element state kept on ElementConfig.Tag: the channel is fixed when the tag is
        /// created, while Totals and TrendIndex are filled in by later steps.
        /// </summary>
        protected class ElementTag
        {
            public Cnl Channel
            {
                get;
                init;
            }

            /// <summary>
            /// Stays null until ResetTotals or CountTotals creates it; AddTotalCells substitutes
            /// TotalData.Empty while it is still null.
            /// </summary>
            public TotalData Totals
            {
                get;
                private set;
            } = null;

            /// <summary>
            /// -1 means no position in the channel number array, either because it is not filled
            /// yet or because the channel number is zero.
            /// </summary>
            public int TrendIndex
            {
                get;
                set;
            } = -1;

            /// <summary>
            /// Creates the totals object on first use and otherwise resets the existing one in
            /// place.
            /// </summary>
            public void ResetTotals()
            {
                if (Totals == null)
                    Totals = new TotalData();
                else
                    Totals.Reset();
            }

            public void CountTotals(CnlData cnlData)
            {
                // Created lazily, so counting also works when ResetTotals was never called.
                Totals ??= new TotalData();
                Totals.Count(cnlData);
            }
        }

        protected void InitElementTags(IEnumerable<ElementConfig> elementConfigs)
        {
            foreach (ElementConfig elementConfig in elementConfigs)
            {
                Cnl channel;
                // The number is percolated: a zero on this element is replaced by the nearest
                // non-zero number up the Parent chain, so a cell can take its channel from its row
                // or group.
                int cnlNum = elementConfig.GetCnlNum();

                if (cnlNum > 0)
                {
                    // A number missing from the channel table still gets a placeholder channel
                    // with that number and an empty name, so headers keep showing the configured
                    // number.
                    channel = ReportContext.ConfigDatabase.CnlTable.GetItem(cnlNum) ?? new Cnl() 
                        { CnlNum = cnlNum, Name = ""};
                }
                else
                {
                    // The index is consulted only when no channel number is set anywhere up the
                    // chain; with 2 channels in the list, only indexes 0 and 1 are accepted.
                    int cnlIdx = elementConfig.GetCnlIdx();

                    if (0 <= cnlIdx && cnlIdx < BuilderContext.Channels.Count)
                    {
                        channel = BuilderContext.Channels[cnlIdx];
                    }
                    else
                    {
                        // Unbound element: channel number zero, which later steps treat as having
                        // no channel.
                        channel = new Cnl() { CnlNum = 0, Name = "" };
                    }
                }

                // Replaces any earlier tag, so calling this again discards accumulated totals and
                // trend indexes.
                elementConfig.Tag = new ElementTag() { Channel = channel };
            }
        }

        protected static int[] ExtractChannelNumbers(IEnumerable<ElementConfig> elementConfigs)
        {
            // Configs without a tag and unbound channels map to 0 and are dropped; for example
            // 105, 101, 0, 105 gives [101, 105]. This sorted, duplicate-free order is what the
            // binary search in FillTrendIndexes relies on.
            return elementConfigs
                .Select(elem => elem.Tag is ElementTag elemTag ? elemTag.Channel.CnlNum : 0)
                .Where(cnlNum => cnlNum > 0)
                .OrderBy(cnlNum => cnlNum)
                .Distinct()
                .ToArray();
        }

        protected static void FillTrendIndexes(IEnumerable<ElementConfig> elementConfigs, int[] cnlNums)
        {
            foreach (ElementConfig elementConfig in elementConfigs)
            {
                // With cnlNums [101, 105], channel 105 gets index 1; a number absent from the
                // array gets BinarySearch's negative result, and channel 0 gets -1.
                if (elementConfig.Tag is ElementTag elemTag)
                    elemTag.TrendIndex = elemTag.Channel.CnlNum > 0 ? Array.BinarySearch(cnlNums, elemTag.Channel.CnlNum) : -1;
            }
        }

        protected static void AddHeaderColumns(Table table, Row headerRow1, Row headerRow2, 
            IEnumerable<ColumnGroupConfig> columnGroupConfigs)
        {
            // Column indexes continue after any cells already in the first header row.
            int colIdx = headerRow1.Cells.Count;

            foreach (ColumnGroupConfig groupConfig in columnGroupConfigs)
            {
                if (groupConfig.Columns.Count > 0)
                {
                    // An unnamed group has no group header, so each of its columns gets one header
                    // cell spanning both header rows.
                    if (string.IsNullOrEmpty(groupConfig.Name))
                    {
                        foreach (ColumnConfig columnConfig in groupConfig.Columns)
                        {
                            table.Columns.Add(new Column() { Style = columnConfig.GetColumnStyle(ElemStyle.DefaultColumn) });

                            headerRow1.Cells.Add(new Cell() 
                            { 
                                Text = CalculateVars(columnConfig.Name, columnConfig), 
                                RowSpan = 2, 
                                Index = colIdx, 
                                Style = ElemStyle.ColumnHeaderCell
                            });

                            colIdx++;
                        }
                    }
                    else
                    {
                        // A named group puts one cell spanning all its columns in the first row
                        // and places the column names in the second row at the same indexes; for
                        // example, 3 columns starting at index 1 occupy indexes 1 to 3.
                        headerRow1.Cells.Add(new Cell() 
                        { 
                            Text = CalculateVars(groupConfig.Name, groupConfig), 
                            ColSpan = groupConfig.Columns.Count, 
                            Index = colIdx, 
                            Style = ElemStyle.ColumnHeaderCell 
                        });

                        foreach (ColumnConfig columnConfig in groupConfig.Columns)
                        {
                            table.Columns.Add(new Column() { Style = columnConfig.GetColumnStyle(ElemStyle.DefaultColumn) });

                            headerRow2.Cells.Add(new Cell() 
                            { 
                                Text = CalculateVars(columnConfig.Name, columnConfig), 
                                Index = colIdx, 
                                Style = ElemStyle.ColumnHeaderCell
                            });

                            colIdx++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-row variant: cells get no explicit Index or span and follow the order of the
        /// configs.
        /// </summary>
        protected static void AddHeaderColumns(Table table, Row headerRow, IEnumerable<ColumnConfig> columnConfigs)
        {
            foreach (ColumnConfig columnConfig in columnConfigs)
            {
                table.Columns.Add(new Column() { Style = columnConfig.GetColumnStyle(ElemStyle.DefaultColumn) });

                headerRow.Cells.Add(new Cell() 
                { 
                    Text = CalculateVars(columnConfig.Name, columnConfig),
                    Style = ElemStyle.ColumnHeaderCell
                });
            }
        }

        /// <summary>
        /// columnConfigs and columnAggregates are read as parallel arrays; one total cell is added
        /// per column and left empty when this function is not selected or the column has no tag.
        /// </summary>
        protected void AddTotalCells(Row totalRow, AggregateFunc aggregateFunc, 
            int dataRowCount, int totalRowIndex, ColumnConfig[] columnConfigs, AggregateOptions[] columnAggregates)
        {
            for (int i = 0; i < columnConfigs.Length; i++)
            {
                ColumnConfig columnConfig = columnConfigs[i];
                AggregateOptions columnAggregate = columnAggregates[i];
                Cell cell = new Cell() { Style = ElemStyle.TotalCell };
                totalRow.Cells.Add(cell);

                if (columnAggregate.GetOption(aggregateFunc) && 
                    columnConfig.Tag is ElementTag elemTag)
                {
                    // значение итога
                    TotalData totals = elemTag.Totals ?? TotalData.Empty;
                    // The formula gets offsets -(dataRowCount + totalRowIndex) and -(totalRowIndex
                    // + 1); with 10 data rows and totalRowIndex 1 these are -11 and -2, which from
                    // a total row placed right after the data reach its first and last data rows.
                    SetCellData(cell, totals.GetTotal(aggregateFunc), elemTag.Channel);

                    // формула для вычисления общего итога по столбцу
                    cell.Formula = GetColumnTotalFormula(
                        aggregateFunc, -(dataRowCount + totalRowIndex), -(totalRowIndex + 1));
                }
            }
        }

        /// <summary>
        /// Substitutes the tag's channel number and name for their placeholders; empty text, or an
        /// element with no tag, is returned unchanged.
        /// </summary>
        protected static string CalculateVars(string s, ElementConfig elementConfig)
        {
            if (!string.IsNullOrEmpty(s) && elementConfig.Tag is ElementTag elemTag)
            {
                return s.Replace(KnownVars.CnlNum, elemTag.Channel.CnlNum.ToString())
                    .Replace(KnownVars.CnlName, elemTag.Channel.Name);
            }

            return s;
        }

        protected static AggregateOptions[] GetAggregates(IEnumerable<ElementConfig> elementConfigs)
        {
            // Each result merges the element's own flags with those of all its ancestors, so a
            // function enabled on a group applies to every column in it.
            return elementConfigs.Select(c => c.GetAggregate()).ToArray();
        }
    }
}
