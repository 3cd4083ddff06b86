namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model
{
    /// <summary>
    /// Represents the element styles.
    /// <para>Представляет стили элементов.</para>
    /// </summary>
    public static class ElemStyle
    {
        /// <summary>
        /// The empty style.
        /// </summary>
        public const string Empty = "";

        // Common column widths
        public const string LongTimeColumn = "col-long-time";
        /// <summary>
        /// Width styles set the column width for each kind of content.
        /// </summary>
        public const string ShortTimeColumn = "col-short-time";
        public const string NameColumn = "col-name";
        public const string TotalColumn = "col-total";
        public const string DefaultColumn = "col-default";

        // Common column text size
        public const string ExtraSmallColumn = "col-xs";
        /// <summary>
        /// Column text size styles can be combined with a width style on the same column.
        /// </summary>
        public const string SmallColumn = "col-sm";
        public const string LargeColumn = "col-lg";
        public const string ExtraLargeColumn = "col-xl";

        // Row styles
        public const string HeadingRow = "row-heading";
        /// <summary>
        /// Row styles mark the role of a row in the table.
        /// </summary>
        public const string SubheadingRow = "row-subheading";
        public const string InfoRow = "row-info";
        public const string HeaderRow = "row-header";
        public const string GroupRow = "row-group";
        public const string TotalRow = "row-total";
        public const string DefaultRow = "row-default";

        // Row text size
        public const string ExtraSmallRow = "row-xs";
        /// <summary>
        /// Row text size styles work like the column size styles, but apply to a whole row.
        /// </summary>
        public const string SmallRow = "row-sm";
        public const string LargeRow = "row-lg";
        public const string ExtraLargeRow = "row-xl";

        // Cell styles
        public const string HeadingCell = "cell-heading";
        /// <summary>
        /// Cell styles mark the role of a single cell.
        /// </summary>
        public const string SubheadingCell = "cell-subheading";
        public const string InfoCell = "cell-info";
        public const string ColumnHeaderCell = "cell-col-hdr";
        public const string RowHeaderCell = "cell-row-hdr";
        public const string GroupCell = "cell-group";
        public const string DataCell = "cell-data";
        public const string TotalCell = "cell-total";
        public const string DefaultCell = "cell-default";

        // Cell text alignment
        public const string CenterCell = "cell-center";
    }
}
