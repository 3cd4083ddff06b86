using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Config
{
    /// <summary>
    /// Represents the configuration of a table with time as rows and user-configured columns as columns.
    /// <para>Представляет конфигурацию таблицы с временем в строках и пользовательскими колонками в столбцах.</para>
    /// </summary>
    public class TimeDataTableConfig : TableConfig
    {
        /// <summary>
        /// Gets all column configurations.
        /// </summary>
        public IEnumerable<ColumnConfig> AllColumns => ColumnGroups.SelectMany(g => g.Columns);

        /// <summary>
        /// Gets a value indicating whether any column group is present.
        /// </summary>
        public bool ColumnGroupsPresent =>
            ColumnGroups.Count > 1 || ColumnGroups.Count == 1 && !string.IsNullOrEmpty(ColumnGroups[0].Name);


        /// <summary>
        /// Gets the column groups containing column configurations.
        /// </summary>
        public List<ColumnGroupConfig> ColumnGroups { get; } = [];

        /// <inheritdoc/>
        public override IEnumerable<ElementConfig> Children => ColumnGroups;


        /// <summary>
        /// Loads the element configuration from the XML element.
        /// </summary>
        public override void LoadFromXml(XmlElement xmlElem)
        {
            base.LoadFromXml(xmlElem);

            // Columns that appear outside any ColumnGroup are gathered into an unnamed automatic
            // group.
            ColumnGroupConfig autoColumnGroupConfig = new() { Parent = this };

            // An automatic group is kept only when it holds columns, and a fresh one takes its
            // place so later loose columns start a new group.
            void AddAutoColumnGroup()
            {
                if (autoColumnGroupConfig.Columns.Count > 0)
                {
                    ColumnGroups.Add(autoColumnGroupConfig);
                    autoColumnGroupConfig = new ColumnGroupConfig { Parent = this };
                }
            }

            // Document order is kept: loose columns before an explicit group form their own group
            // ahead of it. For example, Column, Column, ColumnGroup, Column gives three groups.
            foreach (XmlNode childNode in xmlElem.ChildNodes)
            {
                if (childNode is XmlElement childElem)
                {
                    // Element names match case-insensitively, and elements with other names are
                    // ignored.
                    if (string.Equals(childElem.Name, "ColumnGroup", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Pending loose columns are flushed first, so they come before this group.
                        AddAutoColumnGroup();
                        ColumnGroupConfig columnGroupConfig = new() { Parent = this };
                        columnGroupConfig.LoadFromXml(childElem);
                        ColumnGroups.Add(columnGroupConfig);
                    }
                    else if (string.Equals(childElem.Name, "Column", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Parent is set to the current automatic group so the column resolves to
                        // the group it will be added to.
                        ColumnConfig columnConfig = new() { Parent = autoColumnGroupConfig };
                        columnConfig.LoadFromXml(childElem);
                        autoColumnGroupConfig.Columns.Add(columnConfig);
                    }
                }
            }

            // Columns that follow the last explicit group are flushed here.
            AddAutoColumnGroup();
        }
    }
}
