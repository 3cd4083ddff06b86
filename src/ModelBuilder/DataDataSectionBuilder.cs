using Scada.Data.Models;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// Builder of a specific report range of Data with Data
    /// Построитель среза данных специального отчета с данными
    /// </summary>
    public class DataDataSectionBuilder : XDataSectionBuilder
    {
        /// <summary>
        /// Параметры среза данных
        /// </summary>
        private DataDataSectionOptions sectionOptions;                  // the section options
        /// <summary>
        /// Конфигурация таблицы данных
        /// </summary>
        private DataDataTableConfig tableConfig;                        // the table configuration
        /// <summary>
        /// Конфигурации колонок
        /// </summary>
        private ColumnConfig[] columnConfigs;                           // the configurations of table columns
        /// <summary>
        /// Параметры агрегаторов для колонок
        /// </summary>
        private AggregateOptions[] columnAggregates;                    // the aggregate options of table columns
        /// <summary>
        /// Табличная модель данных
        /// </summary>
        private Table tableModel;                                       // the table model
        /// <summary>
        /// Срез значений на начальный момент интервала
        /// </summary>
        private Slice startSlice;                                       // the data slice for the start time
        /// <summary>
        /// Срез значений на конечный момент интервала
        /// </summary>
        private Slice endSlice;                                         // the data slice for the end time

        /// <summary>
        /// Initializes a new instance of the class 
        /// </summary>
        public DataDataSectionBuilder(BuilderContext builderContext) : base(builderContext)
        {
        }


        /// <summary>
        /// Adds header to the table
        /// </summary>
        private void AddTableHeader()
        {
            // the header cell in corner of the table
            Cell cornerCell = sectionOptions.RowHeadersVisible ? new Cell { Style = ElemStyle.ColumnHeaderCell } : null;

            // the table header
            if (tableConfig.ColumnGroupsPresent)
            {
                // rows of the two-level header
                Row rowGroupHeader = new() { Style = ElemStyle.HeaderRow, IsHeader = true };
                Row rowHeader = new() { Style = ElemStyle.HeaderRow, IsHeader = true };
                tableModel.Rows.Add(rowGroupHeader);
                tableModel.Rows.Add(rowHeader);

                // add corner header
                if (cornerCell != null)
                {
                    // The corner cell covers both header rows. For that reason it is added only to
                    // the upper row.
                    cornerCell.RowSpan = 2;
                    rowGroupHeader.Cells.Add(cornerCell);
                }

                // add the header columns
                AddHeaderColumns(tableModel, rowGroupHeader, rowHeader, tableConfig.ColumnGroups);
            }
            else
            {
                // row of the one-level header
                Row rowHeader = new() { Style = ElemStyle.HeaderRow, IsHeader = true };
                tableModel.Rows.Add(rowHeader);

                // add corner header
                if (cornerCell != null)
                    rowHeader.Cells.Add(cornerCell);

                // add the header columns
                AddHeaderColumns(tableModel, rowHeader, columnConfigs);
            }
        }

        /// <summary>
        /// Добавление группы строк с данными
        /// </summary>
        private void AddRowGroup(RowGroupConfig rowGroupConfig)
        {
            // add the row of group name
            if (!string.IsNullOrEmpty(rowGroupConfig.Name))
            {
                Row rowGroup = new() { Style = ElemStyle.GroupRow };
                tableModel.Rows.Add(rowGroup);

                rowGroup.Cells.Add(new Cell
                {
                    Text = CalculateVars(rowGroupConfig.Name, rowGroupConfig),
                    ColSpan = columnConfigs.Length + (sectionOptions.RowHeadersVisible ? 1 : 0),
                    Style = ElemStyle.GroupCell
                });
            }

            // reset the column totals
            foreach (ColumnConfig colConfig in columnConfigs)
            {
                ((ElementTag)colConfig.Tag).ResetTotals();
            }

            // add data rows
            foreach (RowConfig rowConfig in rowGroupConfig.Rows)
            {
                // Data rows must be added before the total rows, because AddDataRow accumulates
                // the column totals that the total rows then read.
                AddDataRow(rowConfig);
            }

            // add total rows
            AggregateOptions groupAggregate = rowGroupConfig.GetAggregate();
            // This counts configured data rows, and every configured row produces exactly one
            // table row.
            int dataRowCount = rowGroupConfig.Rows.Count;
            int totalRowOffset = 0;

            // Total rows follow the declaration order of AggregateFunc. totalRowOffset counts only
            // the functions that are enabled, so each total row receives its position below the
            // data rows.
            foreach (AggregateFunc aggregateFunc in Enum.GetValues<AggregateFunc>())
            {
                if (groupAggregate.GetOption(aggregateFunc))
                {
                    AddTotalRow(aggregateFunc, dataRowCount, totalRowOffset++);
                }
            }
        }

        /// <summary>
        /// Добавление строки с данными
        /// </summary>
        private void AddDataRow(RowConfig rowConfig)
        {
            // the row
            Row row = new() { Style = rowConfig.GetRowStyle(ElemStyle.DefaultRow) };
            tableModel.Rows.Add(row);

            // row header
            if (sectionOptions.RowHeadersVisible)
            {
                row.Cells.Add(new Cell
                {
                    Text = CalculateVars(rowConfig.Name, rowConfig),
                    Style = ElemStyle.RowHeaderCell
                });
            }

            // data cells
            int colCount = columnConfigs.Length;
            int cellCount = rowConfig.Cells.Count;

            if (cellCount > 0)
            {
                // Each iteration handles the cell at index i and advances by its ColSpan. When a
                // row has fewer cells than there are columns, its last cell stretches over the
                // remaining columns. Example: 5 columns and 3 cells gives spans 1, 1, 3. Cells
                // beyond the column count are ignored.
                for (int i = 0, j; i < colCount; i = j)
                {
                    if (i >= cellCount)
                        break;

                    CellConfig cellConfig = rowConfig.Cells[i];

                    Cell cell = new()
                    {
                        Style = cellConfig.GetCellStyle(ElemStyle.DataCell),
                        ColSpan = i == cellCount - 1 ? colCount - i : 1
                    };
                    j = i + cell.ColSpan;

                    // The cell's totals are counted against column i, the column where it starts,
                    // even when it spans further columns.
                    SetCellData(cell, cellConfig, columnConfigs[i]);

                    row.Cells.Add(cell);
                }
            }
            else
            {
                // need to add at least one cell to define row height spanning all columns
                row.Cells.Add(new Cell
                {
                    Style = ElemStyle.DataCell,
                    ColSpan = colCount
                });
            }
        }

        /// <summary>
        /// Добавление строки с итоговыми данными
        /// </summary>
        private void AddTotalRow(AggregateFunc aggregateFunc, int dataRowCount, int totalRowIndex)
        {
            // the row
            Row row = new() { Style = ElemStyle.TotalRow };
            tableModel.Rows.Add(row);

            // row header
            if (sectionOptions.RowHeadersVisible)
            {
                row.Cells.Add(new Cell
                {
                    Text = GetTotalHeaderText(aggregateFunc),
                    Style = ElemStyle.TotalCell
                });
            }

            // the total cells
            AddTotalCells(row, aggregateFunc, dataRowCount, totalRowIndex, columnConfigs, columnAggregates);
        }

        /// <summary>
        /// Устанавливает значения ячейки
        /// </summary>
        private void SetCellData(Cell cell, CellConfig cellConfig, ColumnConfig columnConfig)
        {
            ElementTag cellTag = (ElementTag)cellConfig.Tag;
            ElementTag colTag = (ElementTag)columnConfig.Tag;
            int trendIndex = cellTag.TrendIndex;
            CnlData cnlData = CnlData.Empty;

            // A cell without its own calculation type takes its row's or group's.
            switch (cellConfig.GetCalcType())
            {
                case CalcType.FirstVal:
                    // A negative trend index means the cell has no channel reading. The cell then
                    // shows CnlData.Empty.
                    if (trendIndex >= 0)
                        cnlData = startSlice.CnlData[trendIndex];
                    SetCellData(cell, cnlData, cellTag.Channel);
                    colTag.CountTotals(cnlData);
                    break;

                case CalcType.LastVal:
                    if (trendIndex >= 0)
                        cnlData = endSlice.CnlData[trendIndex];
                    SetCellData(cell, cnlData, cellTag.Channel);
                    colTag.CountTotals(cnlData);
                    break;

                case CalcType.Diff:
                    if (trendIndex >= 0)
                    {
                        CnlData cnlDataStart = startSlice.CnlData[trendIndex];
                        CnlData cnlDataEnd = endSlice.CnlData[trendIndex];

                        // The difference is computed only when both the start and end readings are
                        // defined. Otherwise the cell keeps CnlData.Empty, and that empty value is
                        // still passed to CountTotals.
                        if (cnlDataStart.IsDefined && cnlDataEnd.IsDefined)
                            cnlData = new CnlData(cnlDataEnd.Val - cnlDataStart.Val);
                    }
                    SetCellData(cell, cnlData, cellTag.Channel);
                    colTag.CountTotals(cnlData);
                    break;

                case CalcType.Const:
                    cell.Text = CalculateVars(cellConfig.Value, cellConfig);
                    // A constant adds to the column totals only when its text, after variables are
                    // substituted, parses as a number.
                    cell.IsNumber = IsNumber(cell.Text, out double value);
                    if (cell.IsNumber)
                        colTag.CountTotals(new CnlData(value));
                    break;

                case CalcType.Formula:
                    // A formula cell is not added to the column totals.
                    cell.Formula = cellConfig.Value;
                    break;

                default:
                    cell.Text = Dictionary.NotApplicable;
                    break;
            }
        }


        /// <summary>
        /// Builds the report data section
        /// </summary>
        public Section Build(DataDataSectionConfig sectionConfig)
        {
            // check arguments
            ArgumentNullException.ThrowIfNull(sectionConfig, nameof(sectionConfig));

            // create the section model
            Section sectionModel = new(sectionConfig);
            sectionOptions = sectionConfig.SectionOptions;
            tableConfig = sectionConfig.Table;
            columnConfigs = tableConfig.AllColumns.ToArray();

            // A table with no columns returns the section without a header, rows or slices.
            if (columnConfigs.Length <= 0)
                return sectionModel;

            // create element tags
            InitElementTags(sectionConfig.Table.EnumerateChildren());

            // extract channel numbers and fill the Trend indexes
            int[] cnlNums = ExtractChannelNumbers(tableConfig.AllCells);
            // Trend indexes map each cell to its position in cnlNums. They are used to index the
            // start and end slices, which are requested with the same cnlNums.
            FillTrendIndexes(tableConfig.AllCells, cnlNums);

            tableModel = sectionModel.Table;

            // the column of row headers
            if (sectionOptions.RowHeadersVisible)
                tableModel.Columns.Add(new Column { Style = ElemStyle.NameColumn });

            // add the table header
            if (sectionOptions.ColumnHeadersVisible)
            {
                AddTableHeader();
            }
            else
            {
                // A hidden header still leaves the table its columns, which the PDF table needs.
                foreach (ColumnConfig columnConfig in columnConfigs)
                    tableModel.Columns.Add(new Column { Style = columnConfig.GetColumnStyle(ElemStyle.DefaultColumn) });
            }

            // calculate the working time period based on the section options
            TimeRange workingPeriod = CalculateWorkingPeriod(sectionConfig.DataOptions);

            // obtain data 
            if (cnlNums.Length > 0)
            {
                // Both slices are read from the same archive at the two ends of the working
                // period. A Diff cell subtracts the start reading from the end reading.
                startSlice = ReportContext.ScadaClient.GetSlice(BuilderContext.Archive.Bit, workingPeriod.StartTime, cnlNums);
                endSlice = ReportContext.ScadaClient.GetSlice(BuilderContext.Archive.Bit, workingPeriod.EndTime, cnlNums);
            }
            else
            {
                // When there are no channel numbers, the archive is not queried. Empty slices are
                // created instead so that later code always has valid slice objects.
                startSlice = new Slice(workingPeriod.StartTime, cnlNums);
                endSlice = new Slice(workingPeriod.EndTime, cnlNums);
            }

            // evaluate aggregates for all columns
            columnAggregates = GetAggregates(columnConfigs);

            // iterate the row groups
            foreach (RowGroupConfig rowGroupConfig in tableConfig.RowGroups)
            {
                AddRowGroup(rowGroupConfig);
            }

            // return the section model
            return sectionModel;
        }
    }
}
