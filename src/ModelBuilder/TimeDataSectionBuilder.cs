using Scada.Data.Models;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using Column = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Column;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// Represents a class for building time data sections with tables.
    /// </summary>
    public class TimeDataSectionBuilder : XDataSectionBuilder
    {
        /// <summary>
        /// Represents a position in the data rows during the construction of a report table.
        /// </summary>
        /// <remarks>
        /// The class contains information about the current position, the previous position, and the next position.
        /// </remarks>
        private class Position
        {
            /// <summary>
            /// Gets the timestamp.
            /// </summary>
            public DateTime Timestamp { get; init; }

            /// <summary>
            /// Gets the value of the index to the previous row of data
            /// </summary>
            public int PrevIndex { get; init; }

            /// <summary>
            /// Gets the current data row index.
            /// </summary>
            public int CurIndex { get; init; }

            /// <summary>
            /// Gets the index of the next data row.
            /// </summary>
            public int NextIndex { get; init; }

            /// <summary>
            /// Gets the current search index.
            /// </summary>
            public int SearchIndex { get; init; }

            /// <summary>
            /// Gets the current row index in the report table.
            /// </summary>
            public int RowIndex { get; init; }

            /// <summary>
            /// Gets the value indicating whether the current position is the first position on the data table in the report or not.
            /// </summary>
            public bool IsFirst { get; init; }

            /// <summary>
            /// Gets a value indicating whether the current position is the last position on a report's data table.
            /// </summary>
            public bool IsLast { get; init; }
        }

        /// <summary>
        /// Represents a delegate that moves forward by timestamps in the data table.
        /// <para>
        /// Represents a delegate that moves to the next timestamp.
        /// </para>
        /// </summary>
        /// <param name="prevPos">Represents the previous position in the data table.</param>
        /// <param name="curPos">The current position.</param>
        /// <returns> True if the movement to the next timestamp in the data table was successful, false otherwise.</returns>
        private delegate bool MoveNextDelegate(Position prevPos, out Position curPos);

        private TimeDataDataOptions dataOptions;    // the data building options
        private TimeDataTableConfig tableConfig;    // the table configuration
        private ColumnConfig[] columnConfigs;       // all table columns configuration, including group columns
        private AggregateOptions[] columnAggregates; // aggregate options for the table columns
        private Table tableModel;           // the table model
        private TimeRange workingPeriod;    // the time range of the report
        private TrendBundle trendBundle;    // the downloaded trends
        private List<DateTime> exactTimestamps; // the timestamps for TimeDetailing.Exact mode


        /// <summary>
        /// Initializes a new instance of the TimeDataSectionBuilder class.
        /// </summary>
        /// <param name="builderContext">The builder context.</param>
        public TimeDataSectionBuilder(BuilderContext builderContext) : base(builderContext)
        {
        }


        /// <summary>
        /// Adds a header row to the table model.
        /// </summary>
        private void AddTableHeader()
        {
            // add columns
            tableModel.Columns.Add(new Column()
            {
                Style = dataOptions.ShowDatesOnly ? ElemStyle.ShortTimeColumn : ElemStyle.LongTimeColumn
            });

            // create time cell
            Cell timeCell = new()
            {
                Text = dataOptions.ShowDatesOnly ? Dictionary.DateCol : Dictionary.DateTimeCol,
                Style = ElemStyle.ColumnHeaderCell
            };

            // add header cells
            Row firstRow, secondRow;

            // With column groups the header takes two rows, and the time cell spans both of them.
            if (tableConfig.ColumnGroupsPresent)
            {
                firstRow = new Row() { Style = ElemStyle.HeaderRow, IsHeader = true };
                secondRow = new Row() { Style = ElemStyle.HeaderRow, IsHeader = true };
                tableModel.Rows.Add(firstRow);
                tableModel.Rows.Add(secondRow);
                timeCell.RowSpan = 2;
                firstRow.Cells.Add(timeCell);
                AddHeaderColumns(tableModel, firstRow, secondRow, tableConfig.ColumnGroups);
            }
            else
            {
                Row row = new() { Style = ElemStyle.HeaderRow, IsHeader = true };
                tableModel.Rows.Add(row);
                row.Cells.Add(timeCell);
                AddHeaderColumns(tableModel, row, columnConfigs);
            }
        }

        /// <summary>
        /// Adds a row of data to the report table.
        /// </summary>
        /// <param name="position">The position pointing to the data for the row.</param>
        private void AddDataRow(Position position)
        {
            // add data row
            Row row = new()
            {
                Style = tableConfig.RowStyle.FirstNonEmpty(ElemStyle.DefaultRow)
            };

            // The row is added before its cells are filled. Formula cells may depend on the row's
            // place in the table.
            tableModel.Rows.Add(row);

            // add time cell
            DateTime timestamp = ReportContext.ConvertTimeFromUtc(position.Timestamp);

            row.Cells.Add(new Cell()
            {
                Text = dataOptions.ShowDatesOnly ? 
                    timestamp.ToLocalizedDateString(Culture) : timestamp.ToLocalizedString(Culture),
                Style = ElemStyle.RowHeaderCell
            });

            // add data cells
            foreach (ColumnConfig columnConfig in columnConfigs)
            {
                Cell cell = new() { Style = columnConfig.GetCellStyle(ElemStyle.DataCell) };
                SetCellData(cell, columnConfig, position);
                row.Cells.Add(cell);
            }
        }

        /// <summary>
        /// Adds a row with totals to the report table.
        /// </summary>
        /// <param name="aggregateFunc">The aggregate function.</param>
        /// <param name="dataRowCount">The number of data rows in the report table.</param>
        /// <param name="totalRowIndex">The total row index.</param>
        private void AddTotalRow(AggregateFunc aggregateFunc, int dataRowCount, int totalRowIndex)
        {
            // add total row
            Row row = new() { Style = ElemStyle.TotalRow };
            tableModel.Rows.Add(row);

            // add header
            row.Cells.Add(new Cell()
            {
                Text = GetTotalHeaderText(aggregateFunc),
                Style = ElemStyle.TotalCell
            });

            // add total cells
            AddTotalCells(row, aggregateFunc, dataRowCount, totalRowIndex, columnConfigs, columnAggregates);
        }

        /// <summary>
        /// Sets an information on the cell.
        /// </summary>
        private void SetCellData(Cell cell, ColumnConfig columnConfig, Position position)
        {
            ElementTag elementTag = (ElementTag)columnConfig.Tag;
            // A column without its own calculation type takes its group's.
            CalcType calcType = columnConfig.GetCalcType();

            switch (calcType)
            {
                case CalcType.Val:
                case CalcType.Diff:
                case CalcType.DiffNext:
                    int trendIndex = elementTag.TrendIndex;
                    CnlData cnlData = CnlData.Empty;

                    // Row and column indexes below 0 mean "no data", so the cell keeps
                    // CnlData.Empty instead of reading the trend.
                    if (trendIndex >= 0 && position.CurIndex >= 0)
                    {
                        // Diff looks back: the value at this row minus the value at the previous
                        // position. It stays empty on the first row, where PrevIndex is -1.
                        // Example: 120.5 at the previous row and 130.0 here gives 9.5.
                        if (calcType == CalcType.Diff)
                        {
                            if (position.PrevIndex >= 0)
                            {
                                CnlData prevData = trendBundle.Trends[trendIndex][position.PrevIndex];
                                CnlData curData = trendBundle.Trends[trendIndex][position.CurIndex];

                                if (prevData.IsDefined && curData.IsDefined)
                                    cnlData = new CnlData(curData.Val - prevData.Val);
                            }
                        }
                        else if (calcType == CalcType.DiffNext)
                        {

                            // DiffNext looks ahead: the value at the next position minus this one.
                            // The last row has NextIndex -1, so its cell stays empty.
                            if (position.NextIndex >= 0)
                            {
                                CnlData nextData = trendBundle.Trends[trendIndex][position.NextIndex];
                                CnlData curData = trendBundle.Trends[trendIndex][position.CurIndex];

                                if (nextData.IsDefined && curData.IsDefined)
                                    cnlData = new CnlData(nextData.Val - curData.Val);
                            }
                        }
                        else
                        {
                            cnlData = trendBundle.Trends[trendIndex][position.CurIndex];
                        }
                    }

                    SetCellData(cell, cnlData, elementTag.Channel);
                    // Totals are counted from every value written to a cell, including empty ones,
                    // so CountTotals must handle undefined data.
                    elementTag.CountTotals(cnlData);
                    break;

                case CalcType.Const:
                    cell.Text = CalculateVars(columnConfig.Value, columnConfig);

                    // The assignment inside the condition marks the cell as numeric. Only then
                    // does the constant value count toward the totals.
                    if (cell.IsNumber = IsNumber(cell.Text, out double number))
                    {
                        elementTag.CountTotals(new CnlData(number));
                    }
                    break;

                case CalcType.Formula:
                    cell.Formula = columnConfig.Value;
                    break;

                default:
                    cell.Text = Dictionary.NotApplicable;
                    break;
            }
        }


        /// <summary>
        /// Gets the method that moves to the next data position based on the specified data building options.
        /// </summary>
        private MoveNextDelegate GetMoveNextFunc(TimeDataDataOptions dataOptions)
        {
            switch (dataOptions.TimeDetailing)
            {
                case TimeDetailing.All:
                    return (prevPos, out curPos) =>
                    {
                        bool isFirst = prevPos == null;
                        int rowIndex = isFirst ? 0 : prevPos.RowIndex + 1;

                        // All mode gives one row per trend record. Every row has a matching
                        // CurIndex, and PrevIndex is -1 only on the first row.
                        if (rowIndex >= trendBundle.Timestamps.Count)
                        {
                            curPos = null;
                            return false;
                        }
                        else
                        {
                            curPos = new Position
                            {
                                Timestamp = trendBundle.Timestamps[rowIndex],
                                PrevIndex = rowIndex - 1,
                                CurIndex = rowIndex,
                                NextIndex = rowIndex == trendBundle.Timestamps.Count - 1 ? -1 : rowIndex + 1,
                                SearchIndex = 0,
                                RowIndex = rowIndex,
                                IsFirst = isFirst,
                                IsLast = rowIndex == trendBundle.Timestamps.Count - 1
                            };

                            return true;
                        }
                    };

                case TimeDetailing.Step:
                case TimeDetailing.Hour:
                case TimeDetailing.Day:
                case TimeDetailing.Month:
                    return (prevPos, out curPos) =>
                    {
                        bool isFirst = prevPos == null;
                        int rowIndex = isFirst ? 0 : prevPos.RowIndex + 1;
                        DateTime timestamp = GetTimestamp(dataOptions, rowIndex);

                        // Steps run from StartTime up to and including EndTime. Example: a one-day
                        // period with Hour detailing yields 25 rows, 00:00 through 24:00.
                        if (timestamp > workingPeriod.EndTime)
                        {
                            curPos = null;
                            return false;
                        }
                        else
                        {
                            DateTime nextTimestamp = GetTimestamp(dataOptions, rowIndex + 1);
                            // The search resumes from where the previous row's NextIndex lookup
                            // stopped. This row's CurIndex is reused from prevPos.NextIndex, so it
                            // is not searched again.
                            int searchIndex = isFirst ? 0 : prevPos.SearchIndex;

                            curPos = new Position
                            {
                                Timestamp = timestamp,
                                PrevIndex = isFirst ? -1 : prevPos.CurIndex,
                                CurIndex = isFirst ? FindTimestampIndex(timestamp, ref searchIndex) : prevPos.NextIndex,
                                NextIndex = FindTimestampIndex(nextTimestamp, ref searchIndex),
                                SearchIndex = searchIndex,
                                RowIndex = rowIndex,
                                IsFirst = isFirst,
                                IsLast = timestamp == workingPeriod.EndTime
                            };

                            return true;
                        }
                    };

                case TimeDetailing.Exact:
                    // init timestamps for Exact mode
                    InitExactTimestamps(dataOptions);

                    return (prevPos, out curPos) =>
                    {
                        bool isFirst = prevPos == null;
                        int rowIndex = isFirst ? 0 : prevPos.RowIndex + 1;

                        if (rowIndex >= exactTimestamps.Count)
                        {
                            curPos = null;
                            return false;
                        }
                        else
                        {
                            bool isLast = rowIndex >= exactTimestamps.Count - 1;
                            DateTime timestamp = exactTimestamps[rowIndex];
                            // The last row has no following timestamp. MinValue makes
                            // FindTimestampIndex return -1 for NextIndex.
                            DateTime nextTimestamp = isLast ? DateTime.MinValue : exactTimestamps[rowIndex + 1];
                            int searchIndex = isFirst ? 0 : prevPos.SearchIndex;

                            curPos = new Position
                            {
                                Timestamp = timestamp,
                                PrevIndex = isFirst ? -1 : prevPos.CurIndex,
                                CurIndex = isFirst ? FindTimestampIndex(timestamp, ref searchIndex) : prevPos.NextIndex,
                                NextIndex = FindTimestampIndex(nextTimestamp, ref searchIndex),
                                SearchIndex = searchIndex,
                                RowIndex = rowIndex,
                                IsFirst = isFirst,
                                IsLast = isLast
                            };

                            return true;
                        }
                    };

                case TimeDetailing.BeginEnd:
                    return (prevPos, out curPos) =>
                    {
                        // BeginEnd always gives exactly two rows: StartTime and EndTime. They link
                        // to data only when the first or last trend record falls exactly on those
                        // bounds. For an empty trend both indexes are -1.
                        if (prevPos == null)
                        {
                            int trendCount = trendBundle.Timestamps.Count;

                            DateTime firstTimestamp = trendCount > 0 ?
                                trendBundle.Timestamps[0] : DateTime.MinValue;

                            DateTime lastTimestamp = trendCount > 0 ?
                                trendBundle.Timestamps[trendBundle.Timestamps.Count - 1] : DateTime.MinValue;

                            curPos = new Position
                            {
                                Timestamp = workingPeriod.StartTime,
                                PrevIndex = -1,
                                CurIndex = firstTimestamp == workingPeriod.StartTime ? 0 : -1,
                                NextIndex = lastTimestamp == workingPeriod.EndTime ? trendCount - 1 : -1,
                                SearchIndex = 0,
                                RowIndex = 0,
                                IsFirst = true,
                                IsLast = false
                            };

                            return true;
                        }
                        else if (prevPos.IsFirst)
                        {
                            curPos = new Position
                            {
                                Timestamp = workingPeriod.EndTime,
                                PrevIndex = prevPos.CurIndex,
                                CurIndex = prevPos.NextIndex,
                                NextIndex = -1,
                                SearchIndex = 0,
                                RowIndex = 1,
                                IsFirst = false,
                                IsLast = true
                            };

                            return true;
                        }
                        else
                        {
                            curPos = null;
                            return false;
                        }
                    };

                default:
                    return (prevPos, out curPos) =>
                    {
                        curPos = null;
                        return false;
                    };
            }
        }

        /// <summary>
        /// Gets the timestamp for the specified option and the step number.
        /// </summary>
        private DateTime GetTimestamp(TimeDataDataOptions dataOptions, int stepNum)
        {
            DateTime timestamp;

            switch (dataOptions.TimeDetailing)
            {
                case TimeDetailing.Day:
                    timestamp = workingPeriod.StartTime.AddDays(stepNum);
                    break;
                case TimeDetailing.Month:
                    // AddMonths is counted from StartTime each time, not chained. Starting on Jan
                    // 31, step 1 gives Feb 28 or 29 and step 2 gives Mar 31.
                    timestamp = workingPeriod.StartTime.AddMonths(stepNum);
                    break;
                case TimeDetailing.Hour:
                    timestamp = workingPeriod.StartTime.AddHours(stepNum);
                    break;
                default:
                    // This covers Step mode. A zero TimeStep would return StartTime for every row
                    // and the loop would never end.
                    timestamp = workingPeriod.StartTime.Add(dataOptions.TimeStep * stepNum);
                    break;
            }

            return timestamp;
        }

        /// <summary>
        /// Finds an index of the timestamp in the trend bundle using the specified search index.
        /// </summary>
        private int FindTimestampIndex(DateTime timestamp, ref int searchIndex)
        {
            // DateTime.MinValue marks "no next timestamp" in Exact mode. It returns -1 without
            // moving searchIndex.
            if (timestamp > DateTime.MinValue)
            {
                // This is a forward-only scan. It depends on trendBundle.Timestamps being
                // ascending and on requested timestamps never going backwards. The index is
                // carried between rows, so the whole table is built in one pass over the trend.
                // Timestamps that fall between records are skipped over and give -1.
                while (searchIndex < trendBundle.Timestamps.Count)
                {
                    DateTime currentTimestamp = trendBundle.Timestamps[searchIndex];

                    if (currentTimestamp < timestamp)
                    {
                        searchIndex++;
                    }
                    else if (currentTimestamp == timestamp)
                    {
                        // The index moves past the match, so the next search starts after it. Each
                        // trend record is matched at most once.
                        searchIndex++;
                        return searchIndex - 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Initializes the timestamps for exact report generation based on the specified data options.
        /// </summary>
        private void InitExactTimestamps(TimeDataDataOptions dataOptions)
        {
            exactTimestamps = [];

            // The period is walked one day at a time. Each configured time of day is added to
            // every date, keeping only those inside [StartTime, EndTime].
            for (DateTime date = workingPeriod.StartTime; date <= workingPeriod.EndTime; date = date.AddDays(1.0))
            {
                foreach (TimeSpan time in dataOptions.ExactTimes)
                {
                    DateTime timestamp = date.Add(time);

                    // The break relies on ExactTimes being in ascending order. An earlier time
                    // listed after a later one would be dropped on the last day.
                    if (timestamp > workingPeriod.EndTime)
                        break;

                    if (workingPeriod.StartTime <= timestamp)
                        exactTimestamps.Add(timestamp);
                }
            }
        }


        /// <summary>
        /// Builds a report section based on the specified configuration.
        /// </summary>
        public Section Build(TimeDataSectionConfig sectionConfig)
        {
            ArgumentNullException.ThrowIfNull(sectionConfig, nameof(sectionConfig));
            Section section = new(sectionConfig);

            // initialize fields
            dataOptions = sectionConfig.DataOptions;
            tableConfig = sectionConfig.Table;
            columnConfigs = tableConfig.AllColumns.ToArray();

            // With no columns the section is returned without a table header or rows.
            if (columnConfigs.Length > 0)
            {
                // The element tags must be set up before FillTrendIndexes and before any row is
                // built. SetCellData casts columnConfig.Tag to ElementTag.
                InitElementTags(sectionConfig.Table.EnumerateChildren());
                int[] cnlNums = ExtractChannelNumbers(columnConfigs);
                FillTrendIndexes(columnConfigs, cnlNums);

                // build table model
                tableModel = section.Table;
                AddTableHeader();

                // add data rows
                workingPeriod = CalculateWorkingPeriod(dataOptions);
                // Trends are requested only for the channels collected from the columns.
                // ElementTag.TrendIndex indexes into this bundle.
                trendBundle = ReportContext.ScadaClient.GetTrends(BuilderContext.Archive.Bit, workingPeriod, 
                     cnlNums);
                MoveNextDelegate moveNext = GetMoveNextFunc(dataOptions);
                Position prevPos = null; // previous position
                int dataRowCount = 0; // the number of data rows in the table

                while (moveNext(prevPos, out Position curPos))
                {
                    // skip the data row if it serves as a border
                    if ((!curPos.IsFirst || !dataOptions.SkipFirst) && (!curPos.IsLast || !dataOptions.SkipLast))
                    {
                        AddDataRow(curPos);
                        dataRowCount++;
                    }

                    // The skipped position is still passed on, so the next row keeps its links
                    // into the trend.
                    prevPos = curPos;
                }

                // add total rows
                columnAggregates = GetAggregates(columnConfigs);
                AggregateOptions totalAggregates = AggregateOptions.Merge(columnAggregates);
                // totalRowIndex counts only the total rows that are added, starting from 0.
                int totalRowIndex = 0;

                // Total rows follow the order of the AggregateFunc enum. Each function gets a row
                // only if at least one column enables it.
                foreach (AggregateFunc aggregateFunc in Enum.GetValues(typeof(AggregateFunc)))
                {
                    if (totalAggregates.GetOption(aggregateFunc))
                    {
                        AddTotalRow(aggregateFunc, dataRowCount, totalRowIndex++);
                    }
                }
            }

            return section;
        }
    }
}
