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

        // Common column widths, one per kind of content
        public const string LongTimeColumn = "col-long-time";
        public const string ShortTimeColumn = "col-short-time";
        public const string NameColumn = "col-name";
        public const string TotalColumn = "col-total";
        public const string DefaultColumn = "col-default";

        // Common column text size, combinable with a width style on the same column
        public const string ExtraSmallColumn = "col-xs";
        public const string SmallColumn = "col-sm";
        public const string LargeColumn = "col-lg";
        public const string ExtraLargeColumn = "col-xl";

        // Row styles, marking the role of a row in the table
        public const string HeadingRow = "row-heading";
        public const string SubheadingRow = "row-subheading";
        public const string InfoRow = "row-info";
        public const string HeaderRow = "row-header";
        public const string GroupRow = "row-group";
        public const string TotalRow = "row-total";
        public const string DefaultRow = "row-default";

        // Row text size, like the column text size but for a whole row
        public const string ExtraSmallRow = "row-xs";
        public const string SmallRow = "row-sm";
        public const string LargeRow = "row-lg";
        public const string ExtraLargeRow = "row-xl";

        // Cell styles, marking the role of a single cell
        public const string HeadingCell = "cell-heading";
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
