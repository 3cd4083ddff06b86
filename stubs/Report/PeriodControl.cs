// Stand-in for the host's library: the controls that select the report period.
namespace Scada.Report
{
    /// <summary>
    /// Specifies the controls that select the report period.
    /// </summary>
    public enum PeriodControl
    {
        /// <summary>
        /// A calendar and a group of buttons.
        /// </summary>
        CalendarAndBtnGroup,

        /// <summary>
        /// A date.
        /// </summary>
        LocalizedDate,

        /// <summary>
        /// A date and time.
        /// </summary>
        LocalizedDateTime,

        /// <summary>
        /// A range of dates.
        /// </summary>
        DateRange,

        /// <summary>
        /// A month.
        /// </summary>
        Month,

        /// <summary>
        /// A range of months.
        /// </summary>
        MonthRange
    }
}
