using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using Column = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Column;
using Row = Scada.Web.Plugins.PlgElasticReport.Builder.Model.Row;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder;

/// <summary>
/// Builds a model of the Time-Time section with rows representing time and columns representing time.  
/// </summary>
public class TimeTimeSectionBuilder : SectionBuilder
{
    /// <summary>
    /// Represents the position of the archived value in the trend.
    /// </summary>
    private readonly struct TrendPosition
    {
        /// <summary>
        /// Gets the index of the previous point in the trend.
        /// </summary>
        public int PrevIndex { get; init; }

        /// <summary>
        /// Gets the index of the current point in the trend.
        /// </summary>
        public int CurIndex { get; init; }
    }


    /// <summary>
    /// These fields hold the state of one Build call. The builder is not meant for concurrent
    /// builds.
    /// </summary>
    private TimeTimeDataOptions dataOptions;      // the data generation options
    private TimeRange workingPeriod;              // the actual period to request data
    private TimeRange displayPeriod;              // the period for displaying data
    private bool showDatesOnly;                   // display dates only without time
    private TableConfig tableConfig;              // the table configuration
    private Model.Table tableModel;               // the table model being built
    private List<TotalData> columnTotals;         // the column totals
    private Cnl channel;                          // the channel to output
    private Trend trend;                          // the bounded trend
    private int searchIndex;                      // the search index in the trend
    private TrendPosition prevPosition;           // the position of the value in the trend


    /// <summary>
    /// Initializes a new instance of the <see cref="TimeTimeSectionBuilder"/> class.
    /// </summary>
    public TimeTimeSectionBuilder(BuilderContext builderContext) : base(builderContext)
    {
    }


    /// <summary>
    /// Calculates the display period.
    /// </summary>
    private TimeRange CalculateDisplayPeriod(TimeRange workingPeriod)
    {
        TimeRange displayPeriod = workingPeriod;

        // Skipping trims one column step from the edge being displayed. The working period still
        // keeps that step so that edge values can be read.
        if (dataOptions.SkipFirst)
            displayPeriod.StartTime += dataOptions.ColumnStep;

        if (dataOptions.SkipLast)
            displayPeriod.EndTime -= dataOptions.ColumnStep;

        return displayPeriod;
    }

    /// <summary>
    /// Adds a table header.
    /// </summary>
    private void AddTableHeader()
    {
        Row headerRow = new() { Style = ElemStyle.HeaderRow, IsHeader = true };
        tableModel.Rows.Add(headerRow);
        tableModel.Columns.Add(new Column { Style = showDatesOnly ? ElemStyle.ShortTimeColumn : ElemStyle.LongTimeColumn });

        List<Cell> headerCells = headerRow.Cells;
        headerCells.Add(new Cell
        {
            Text = showDatesOnly ? Dictionary.DateCol : Dictionary.DateTimeCol,
            Style = ElemStyle.ColumnHeaderCell
        });

        TimeSpan rowStep = BuilderUtils.ToTimeSpan(dataOptions.RowStep);
        TimeSpan timeSpan = TimeSpan.Zero;
        string columnStyle = ScadaUtils.FirstNonEmpty(tableConfig.ColumnStyle, ElemStyle.DefaultColumn);

        // The column count is the number of column steps that start within one row step, rounded
        // up. Example: a 1-day row and an 8-hour column give 3 columns; a 1-hour row and a
        // 25-minute column give 3. columnTotals gets one entry per column, and AddDataRow relies
        // on that size.
        while (timeSpan < rowStep)
        {
            tableModel.Columns.Add(new Column { Style = columnStyle });
            headerRow.Cells.Add(new Cell { Text = GetColumnHeaderText(timeSpan), Style = ElemStyle.ColumnHeaderCell });
            timeSpan = timeSpan.Add(dataOptions.ColumnStep);
            columnTotals.Add(new TotalData());
        }

        // add headers of total columns
        foreach (AggregateFunc aggregateFunc in Enum.GetValues<AggregateFunc>())
        {
            // Total columns follow the enum order. AddDataRow and AddTotalRow walk the enum the
            // same way, so the cells line up with these headers.
            if (tableConfig.Aggregate.GetOption(aggregateFunc))
            {
                tableModel.Columns.Add(new Column { Style = ElemStyle.TotalColumn });
                headerRow.Cells.Add(new Cell { Text = GetTotalHeaderText(aggregateFunc), Style = ElemStyle.ColumnHeaderCell });
            }
        }
    }

    /// <summary>
    /// Adds a row with data.
    /// </summary>
    private void AddDataRow(DateTime rowStartTime, DateTime rowEndTime)
    {
        // create and add a row
        Row row = new()
        {
            Style = ScadaUtils.FirstNonEmpty(tableConfig.RowStyle, ElemStyle.DefaultRow)
        };

        tableModel.Rows.Add(row);

        DateTime localRowStartTime = ReportContext.ConvertTimeFromUtc(rowStartTime);

        row.Cells.Add(new Cell
        {
            Text = showDatesOnly
                ? localRowStartTime.ToLocalizedDateString(Culture)
                : localRowStartTime.ToLocalizedString(Culture),
            Style = ElemStyle.RowHeaderCell
        });

        string cellStyle = ScadaUtils.FirstNonEmpty(tableConfig.CellStyle, ElemStyle.DataCell);
        bool diffNext = tableConfig.CalcType == CalcType.DiffNext;

        // create data cells
        DateTime curTime = rowStartTime;
        int colIndex = 0;
        TotalData rowTotal = new();

        while (curTime < rowEndTime)
        {
            Cell cell = new() { Style = cellStyle };
            // The last cell is cut at the row end. With a month row step, the rows can be shorter
            // than the header, which is filled out below.
            DateTime nextTime = Min(curTime.Add(dataOptions.ColumnStep), rowEndTime);
            // The position moves, and prevPosition is updated below, even for cells outside the
            // display period. This keeps the forward search in step and lets differences chain
            // across cells and rows.
            TrendPosition position = MovePosition(diffNext ? nextTime : curTime);

            // Both ends are inclusive. Cells outside stay empty but still take up their column.
            if (displayPeriod.StartTime <= curTime && curTime <= displayPeriod.EndTime)
                SetCellData(cell, position, columnTotals[colIndex], rowTotal);

            row.Cells.Add(cell);
            prevPosition = position;
            curTime = nextTime;
            colIndex++;
        }

        // fill empty cells to finish the row
        while (colIndex < columnTotals.Count)
        {
            row.Cells.Add(new Cell { Style = cellStyle });
            colIndex++;
        }

        // add total cells
        int totalIndex = 0;

        foreach (AggregateFunc aggregateFunc in Enum.GetValues<AggregateFunc>())
        {
            if (tableConfig.Aggregate.GetOption(aggregateFunc))
            {
                Cell cell = new() { Style = ElemStyle.TotalCell };
                row.Cells.Add(cell);
                SetCellData(cell, rowTotal.GetTotal(aggregateFunc), channel);
                // Offsets are relative to this cell. The earlier total cells sit between the data
                // and this cell. Example: 24 data columns, second total (totalIndex 1): from -25
                // to -2, which covers exactly the 24 data cells.
                cell.Formula = GetRowTotalFormula(aggregateFunc, -columnTotals.Count - totalIndex, -totalIndex - 1);
                totalIndex++;
            }
        }
    }

    /// <summary>
    /// Adds a row with totals.
    /// </summary>
    private void AddTotalRow(AggregateFunc aggregateFunc, int dataRowCount, int totalRowIndex)
    {
        Row row = new() { Style = ElemStyle.TotalRow };
        tableModel.Rows.Add(row);

        row.Cells.Add(new Cell { Text = GetTotalHeaderText(aggregateFunc), Style = ElemStyle.TotalCell });

        for (int i = 0; i < columnTotals.Count; i++)
        {
            Cell cell = new() { Style = ElemStyle.TotalCell };
            row.Cells.Add(cell);
            SetCellData(cell, columnTotals[i].GetTotal(aggregateFunc), channel);
            // Same scheme vertically. Example: 30 data rows, third total row (index 2): from -32
            // to -3.
            cell.Formula = GetColumnTotalFormula(aggregateFunc, -dataRowCount - totalRowIndex, -totalRowIndex - 1);
        }

        // fill empty cells
        foreach (AggregateFunc af in Enum.GetValues<AggregateFunc>())
        {
            if (tableConfig.Aggregate.GetOption(af))
                row.Cells.Add(new Cell { Style = ElemStyle.TotalCell });
        }
    }

    /// <summary>
    /// Sets the cell data.
    /// </summary>
    private void SetCellData(Cell cell, TrendPosition position, TotalData columnTotal, TotalData rowTotal)
    {
        CnlData cnlData = CnlData.Empty;

        switch (tableConfig.CalcType)
        {
            case CalcType.Val:
                if (position.CurIndex >= 0)
                {
                    TrendPoint curPoint = trend.Points[position.CurIndex];
                    cnlData = new CnlData(curPoint.Val, curPoint.Stat);
                }

                SetCellData(cell, cnlData, channel);
                // Column totals are indexed by column position, so each sub-interval is aggregated
                // across all rows.
                columnTotal?.Count(cnlData);
                rowTotal?.Count(cnlData);
                break;

            case CalcType.Diff:
            case CalcType.DiffNext:
                // A difference needs both points to be present and both statuses to be positive.
                // Otherwise the cell gets CnlData.Empty.
                if (position.PrevIndex >= 0 && position.CurIndex >= 0)
                {
                    TrendPoint prevPoint = trend.Points[position.PrevIndex];
                    TrendPoint curPoint = trend.Points[position.CurIndex];

                    if (prevPoint.Stat > 0 && curPoint.Stat > 0)
                        cnlData = new CnlData(curPoint.Val - prevPoint.Val);
                }

                SetCellData(cell, cnlData, channel);
                columnTotal?.Count(cnlData);
                rowTotal?.Count(cnlData);
                break;

            default:
                cell.Text = Dictionary.NotApplicable;
                break;
        }
    }

    /// <summary>
    /// Gets the column header text.
    /// </summary>
    private string GetColumnHeaderText(TimeSpan timeSpan)
    {
        TimeSpan columnSpan = dataOptions.ColumnStep;

        // Example: a 1-hour column step with offset 2:30 gives "+02:30". A 2-day step with offset
        // 4 days gives "+4" plus the day unit. Steps with seconds fall back to the full TimeSpan
        // text.
        if (columnSpan.Seconds == 0 && columnSpan.Milliseconds == 0) // for intervals in whole minutes
        {
            if (columnSpan.TotalDays >= 1 && columnSpan.Hours == 0 && columnSpan.Minutes == 0) // for day intervals
            {
                return "+" + (int)timeSpan.TotalDays + Dictionary.DayUnit;
            }
            else if (columnSpan.TotalHours >= 1) // for hour intervals
            {
                return "+" + timeSpan.ToString("hh\\:mm");
            }
        }

        return "+" + timeSpan.ToString();
    }

    /// <summary>
    /// Calculates the end time of the specified row start.
    /// </summary>
    private DateTime CalculateRowEndTime(DateTime rowStartTime)
    {
        // Rows advance by calendar units, so month rows follow the actual month lengths.
        return dataOptions.RowStep switch
        {
            TimeStep.Minute => rowStartTime.AddMinutes(1),
            TimeStep.Hour => rowStartTime.AddHours(1),
            TimeStep.Day => rowStartTime.AddDays(1),
            TimeStep.Month => rowStartTime.AddMonths(1),
            _ => throw new ScadaException("Unknown time step.")
        };
    }

    /// <summary>
    /// Gets the channel specified by the configuration.
    /// </summary>
    private Cnl GetChannel()
    {
        // An explicit channel number takes priority over an index into the context channels. An
        // unknown number still yields a channel with that number, so its trend is still requested.
        if (tableConfig.CnlNum > 0)
        {
            Cnl cnl = ReportContext.ConfigDatabase.CnlTable.GetItem(tableConfig.CnlNum);

            if (cnl == null)
            {
                cnl = new Cnl { CnlNum = tableConfig.CnlNum, Name = "" };
            }

            return cnl;
        }
        else if (0 <= tableConfig.CnlIdx && tableConfig.CnlIdx < BuilderContext.Channels.Count)
        {
            return BuilderContext.Channels[tableConfig.CnlIdx];
        }
        else
        {
            // CnlNum 0 means no trend is requested, and an empty trend is used instead.
            return new Cnl { CnlNum = 0, Name = "" };
        }
    }

    /// <summary>
    /// Initializes the position of the archived value in the trend.
    /// </summary>
    private TrendPosition InitPosition()
    {
        // For DiffNext the first cell compares the point at the display start with the point one
        // column later. InitPosition therefore puts the display-start point into CurIndex, which
        // MovePosition turns into PrevIndex.
        if (tableConfig.CalcType == CalcType.DiffNext)
        {
            return new TrendPosition
            {
                PrevIndex = dataOptions.SkipFirst ? FindTimestampIndex(workingPeriod.StartTime) : -1,
                CurIndex = FindTimestampIndex(displayPeriod.StartTime)
            };
        }
        else
        {
            return new TrendPosition
            {
                PrevIndex = -1,
                CurIndex = dataOptions.SkipFirst ? FindTimestampIndex(workingPeriod.StartTime) : -1
            };
        }
    }

    /// <summary>
    /// Moves the position of the archived value in the trend.
    /// </summary>
    private TrendPosition MovePosition(DateTime timestamp)
    {
        return new TrendPosition
        {
            PrevIndex = prevPosition.CurIndex,
            CurIndex = FindTimestampIndex(timestamp)
        };
    }

    /// <summary>
    /// Finds the index of the trend point with the specified timestamp.
    /// </summary>
    private int FindTimestampIndex(DateTime timestamp)
    {
        // The search only moves forward. searchIndex is kept between calls, so timestamps must be
        // asked for in non-decreasing order and the trend points must be sorted by time. Asking
        // for an earlier timestamp after a later one returns -1.
        if (timestamp > DateTime.MinValue)
        {
            while (searchIndex < trend.Points.Count)
            {
                DateTime trendTimestamp = trend.Points[searchIndex].Timestamp;

                // Points before the timestamp are passed over for good. A point matches only on an
                // exact timestamp, so a missing archive point gives -1 and an empty cell rather
                // than the nearest value.
                if (trendTimestamp < timestamp)
                {
                    searchIndex++;
                }
                else if (trendTimestamp == timestamp)
                {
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
    /// Returns the smaller of the two date and time values.
    /// </summary>
    private static DateTime Min(DateTime dateTime1, DateTime dateTime2)
    {
        return dateTime1 < dateTime2 ? dateTime1 : dateTime2;
    }


    /// <summary>
    /// Builds the Time-Time section.
    /// </summary>
    public Model.Section Build(TimeTimeSectionConfig sectionConfig)
    {
        ArgumentNullException.ThrowIfNull(sectionConfig);
        Model.Section section = new(sectionConfig);

        // parameters
        dataOptions = sectionConfig.DataOptions;
        workingPeriod = CalculateWorkingPeriod(dataOptions);
        displayPeriod = CalculateDisplayPeriod(workingPeriod);
        DateTime localStartTime = ReportContext.ConvertTimeFromUtc(displayPeriod.StartTime);

        // Times are dropped only when rows are days or months and the local display start falls on
        // midnight. Otherwise row starts with a time of day would be hidden.
        showDatesOnly = localStartTime.TimeOfDay == TimeSpan.Zero &&
                       (dataOptions.RowStep == TimeStep.Day || dataOptions.RowStep == TimeStep.Month);

        // header
        tableConfig = sectionConfig.Table;
        tableModel = section.Table;
        columnTotals = [];
        AddTableHeader();

        // trending
        channel = GetChannel();

        trend = channel.CnlNum > 0
            ? ReportContext.ScadaClient.GetTrend(BuilderContext.Archive.Bit, workingPeriod, channel.CnlNum)
            : new Trend(0, 0);

        // data rows
        DateTime rowStartTime = displayPeriod.StartTime;
        int dataRowCount = 0;

        searchIndex = 0;
        prevPosition = InitPosition();

        // At least one row is always built. A row starting exactly at the display end time is
        // included.
        do
        {
            DateTime rowEndTime = CalculateRowEndTime(rowStartTime);
            AddDataRow(rowStartTime, rowEndTime);
            rowStartTime = rowEndTime;
            dataRowCount++;
        }
        while (rowStartTime <= displayPeriod.EndTime);

        // total rows
        int totalRowIndex = 0;

        foreach (AggregateFunc aggregateFunc in Enum.GetValues<AggregateFunc>())
        {
            if (tableConfig.Aggregate.GetOption(aggregateFunc))
                AddTotalRow(aggregateFunc, dataRowCount, totalRowIndex++);
        }

        return section;
    }
}

/// <summary>
/// Represents data for calculating totals.
/// </summary>
public class TotalData
{
    /// <summary>
    /// Gets an empty TotalData instance.
    /// </summary>
    public static readonly TotalData Empty = new();


    /// <summary>
    /// Initializes a new instance of the <see cref="TotalData"/> class.
    /// </summary>
    public TotalData()
    {
        Reset();
    }


    /// <summary>
    /// Gets the sum of the counted values.
    /// </summary>
    public double SumVal { get; private set; }

    /// <summary>
    /// Gets the number of the counted values.
    /// </summary>
    public int ValCnt { get; private set; }

    /// <summary>
    /// Gets the minimum value.
    /// </summary>
    public double MinVal { get; private set; }

    /// <summary>
    /// Gets the maximum value.
    /// </summary>
    public double MaxVal { get; private set; }


    /// <summary>
    /// Resets the data.
    /// </summary>
    public void Reset()
    {
        SumVal = 0;
        ValCnt = 0;
        MinVal = double.NaN;
        MaxVal = double.NaN;
    }

    /// <summary>
    /// Counts the value.
    /// </summary>
    public void Count(double val, int stat)
    {
        // Values with a non-positive status are ignored entirely, so they do not affect the sum,
        // count, min or max.
        if (stat > 0)
        {
            SumVal += val;
            ValCnt++;

            // NaN marks "no value yet", so the first counted value sets both bounds.
            if (double.IsNaN(MinVal) || val < MinVal)
                MinVal = val;

            if (double.IsNaN(MaxVal) || val > MaxVal)
                MaxVal = val;
        }
    }

    /// <summary>
    /// Counts the value.
    /// </summary>
    public void Count(CnlData cnlData)
    {
        Count(cnlData.Val, cnlData.Stat);
    }

    /// <summary>
    /// Gets the total value for the specified aggregate function.
    /// </summary>
    public CnlData GetTotal(AggregateFunc aggregateFunc)
    {
        // With no counted values, Sum gives 0, Min and Max give NaN, and Avg gives an empty value
        // to avoid dividing by zero.
        return aggregateFunc switch
        {
            AggregateFunc.Sum => new CnlData(SumVal),
            AggregateFunc.Avg => ValCnt > 0 ? new CnlData(SumVal / ValCnt) : CnlData.Empty,
            AggregateFunc.Min => new CnlData(MinVal),
            AggregateFunc.Max => new CnlData(MaxVal),
            _ => CnlData.Empty,
        };
    }
}
