using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Data-Data report table configuration.
    /// <para>Конфигурация таблицы отчёта Данные-Данные.</para>
    /// </summary>
    public class DataDataTableConfig : TableConfig
    {
        /// <summary>
        /// Gets the column groups.
        /// </summary>
        public List<ColumnGroupConfig> ColumnGroups { get; } = new List<ColumnGroupConfig>();

        /// <summary>
        /// Gets the row groups.
        /// </summary>
        public List<RowGroupConfig> RowGroups { get; } = new List<RowGroupConfig>();

        /// <summary>
        /// Gets all columns.
        /// </summary>
        public IEnumerable<ColumnConfig> AllColumns => ColumnGroups.SelectMany(g => g.Columns);

        /// <summary>
        /// Gets all rows.
        /// </summary>
        public IEnumerable<RowConfig> AllRows => RowGroups.SelectMany(g => g.Rows);

        /// <summary>
        /// Gets all cells.
        /// </summary>
        public IEnumerable<ElementConfig> AllCells => AllRows.SelectMany(r => r.Cells);

        /// <summary>
        /// Gets a value indicating whether the column groups are present.
        /// </summary>
        public bool ColumnGroupsPresent =>
            ColumnGroups.Count > 1 || ColumnGroups.Count == 1 && !string.IsNullOrEmpty(ColumnGroups[0].Name);

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        public override IEnumerable<ElementConfig> Children => ColumnGroups.Concat<ElementConfig>(RowGroups);


        /// <summary>
        /// Loads the configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            // Column and Row elements placed directly under the table are gathered into implicit
            // unnamed groups. A run of them is closed whenever an explicit group appears, so
            // document order is kept.
            base.LoadFromXml(xmlElem);

            ColumnGroupConfig autoColumnGroupConfig = new() { Parent = this };
            RowGroupConfig autoRowGroupConfig = new() { Parent = this };

            // adds an automatically created column group
            void AddAutoColumnGroup()
            {
                // Empty implicit groups are never added. After adding, a fresh group is started so
                // that later loose elements don't join a group that is already listed.
                if (autoColumnGroupConfig.Columns.Count > 0)
                {
                    ColumnGroups.Add(autoColumnGroupConfig);
                    autoColumnGroupConfig = new ColumnGroupConfig { Parent = this };
                }
            }

            // adds an automatically created row group
            void AddAutoRowGroup()
            {
                if (autoRowGroupConfig.Rows.Count > 0)
                {
                    RowGroups.Add(autoRowGroupConfig);
                    autoRowGroupConfig = new RowGroupConfig { Parent = this };
                }
            }

            // read child elements
            foreach (var xmlNode in xmlElem.ChildNodes)
            {
                if (xmlNode is not XmlElement childElem)
                    continue;

                // Element names are compared case-insensitively here, unlike the XPath child
                // lookups inside the groups.
                if (string.Equals(childElem.Name, "ColumnGroup", StringComparison.OrdinalIgnoreCase))
                {
                    AddAutoColumnGroup();
                    AddAutoRowGroup();

                    ColumnGroupConfig groupConfig = new() { Parent = this };
                    groupConfig.LoadFromXml(childElem);
                    ColumnGroups.Add(groupConfig);
                }
                else if (string.Equals(childElem.Name, "RowGroup", StringComparison.OrdinalIgnoreCase))
                {
                    AddAutoColumnGroup();
                    AddAutoRowGroup();

                    RowGroupConfig groupConfig = new() { Parent = this };
                    groupConfig.LoadFromXml(childElem);
                    RowGroups.Add(groupConfig);
                }
                else if (string.Equals(childElem.Name, "Column", StringComparison.OrdinalIgnoreCase))
                {
                    // The Parent is the current implicit group, which is later added to the table,
                    // so percolation goes column, group, table.
                    ColumnConfig columnConfig = new() { Parent = autoColumnGroupConfig };
                    columnConfig.LoadFromXml(childElem);
                    autoColumnGroupConfig.Columns.Add(columnConfig);
                }
                else if (string.Equals(childElem.Name, "Row", StringComparison.OrdinalIgnoreCase))
                {
                    RowConfig rowConfig = new() { Parent = autoRowGroupConfig };
                    rowConfig.LoadFromXml(childElem);
                    autoRowGroupConfig.Rows.Add(rowConfig);
                }
            }

            // finalize the column and row groups
            AddAutoColumnGroup();
            // Flushes any loose columns or rows that follow the last explicit group.
            AddAutoRowGroup();
        }
    }
}
