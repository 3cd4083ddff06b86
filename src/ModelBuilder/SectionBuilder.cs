using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Report;
using Scada.Web.Plugins.PlgElasticReport.Builder.Config;
using Scada.Web.Plugins.PlgElasticReport.Builder.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.ModelBuilder
{
    /// <summary>
    /// The base class for building sections of an Elastic report document.
    /// <para>Базовый класс для построения секций документа Elastic report</para>
    /// </summary>
    public abstract class SectionBuilder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// <para>Инициализирует новый экземпляр класса.</para>
        /// </summary>
        public SectionBuilder(BuilderContext builderContext)
        {
            // This must be assigned before the formatter is created, because ReportContext and
            // Culture read through BuilderContext.
            BuilderContext = builderContext ?? throw new ArgumentNullException(nameof(builderContext));

            // With InvariantNumbers on, values are formatted with the invariant culture regardless
            // of the report culture.
            Formatter = new CnlDataFormatter(ReportContext.ConfigDatabase, ReportContext.TimeZone)
            {
                Culture = builderContext.BuilderOptions.InvariantNumbers
                    ? CultureInfo.InvariantCulture
                    : Culture
            };
        }


        /// <summary>
        /// Gets the builder context.
        /// </summary>
        protected BuilderContext BuilderContext { get; }

        /// <summary>
        /// Gets the report context.
        /// </summary>
        protected IReportContext ReportContext => BuilderContext.ReportContext;

        /// <summary>
        /// Gets the report culture.
        /// </summary>
        protected CultureInfo Culture => ReportContext.Culture;

        /// <summary>
        /// Gets the report dictionary.
        /// </summary>
        protected dynamic Dictionary => BuilderContext.Dictionary;

        /// <summary>
        /// Determines whether the report uses status color.
        /// </summary>
        protected bool UseStatusColor => BuilderContext.ReportConfig.Document.DocumentOptions.UseStatusColor;

        /// <summary>
        /// Gets the channel data formatter.
        /// </summary>
        protected CnlDataFormatter Formatter { get; }


        /// <summary>
        /// Calculates the period of data for computing.
        /// </summary>
        protected TimeRange CalculateWorkingPeriod(DataOptions dataOptions)
        {
            // The period is widened on both sides, e.g. a 10:00 to 11:00 report with 1 h prepended
            // and 30 min appended covers 09:00 to 11:30.
            return new TimeRange(
                BuilderContext.ReportArgs.StartTime.Subtract(dataOptions.PrependTime),
                BuilderContext.ReportArgs.EndTime.Add(dataOptions.AppendTime),
                true);
        }

        /// <summary>
        /// Sets the cell data.
        /// </summary>
        protected void SetCellData(Cell cell, CnlData cnlData, Cnl cnl)
        {
            CnlDataFormatted cnlDataFormatted = Formatter.FormatCnlData(cnlData, cnl, false);
            cell.Text = cnlDataFormatted.DispVal;
            // LastResultInfo describes the most recent FormatCnlData call, so it must be read
            // right after it.
            cell.IsNumber = Formatter.LastResultInfo.IsFloat;

            // Only the first status colour is applied, and only as the text colour.
            if (UseStatusColor && cnlDataFormatted.Colors.Length > 0)
                cell.ForeColor = cnlDataFormatted.Colors[0];
        }

        /// <summary>
        /// Determines whether the string is a number.
        /// </summary>
        protected static bool IsNumber(string s, out double value)
        {
            // Parsing uses the invariant culture, so the outcome does not depend on the report
            // culture. NumberStyles.Any also accepts signs, exponents, thousands separators and
            // currency symbols.
            return double.TryParse(s, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out value);
        }

        /// <summary>
        /// Gets the total header text by aggregate function.
        /// </summary>
        protected string GetTotalHeaderText(AggregateFunc aggregateFunc)
        {
            // Any other aggregate function gets an empty heading.
            return aggregateFunc switch
            {
                AggregateFunc.Sum => Dictionary.SumHeader,
                AggregateFunc.Avg => Dictionary.AvgHeader,
                AggregateFunc.Min => Dictionary.MinHeader,
                AggregateFunc.Max => Dictionary.MaxHeader,
                _ => ""
            };
        }

        /// <summary>
        /// Gets the column total formula.
        /// <para>Возвращает формулу итогов столбца.</para>
        /// </summary>
        protected static string GetColumnTotalFormula(AggregateFunc aggregateFunc, int row1, int row2)
        {
            // Offsets are relative R1C1 rows from the formula cell, so row1 = -5 and row2 = -1
            // cover the five cells directly above. A reversed range yields an empty string rather
            // than a formula.
            if (row1 > row2)
                return "";

            // The average divides by COUNT, which counts only numeric cells, so text cells in the
            // range do not lower the result.
            return aggregateFunc switch
            {
                AggregateFunc.Sum => $"=SUM(R[{row1}]C:R[{row2}]C)",
                AggregateFunc.Avg => $"=SUM(R[{row1}]C:R[{row2}]C)/COUNT(R[{row1}]C:R[{row2}]C)",
                AggregateFunc.Min => $"=MIN(R[{row1}]C:R[{row2}]C)",
                AggregateFunc.Max => $"=MAX(R[{row1}]C:R[{row2}]C)",
                _ => ""
            };
        }

        /// <summary>
        /// Gets the row total formula.
        /// <para>Возвращает формулу итогов строки.</para>
        /// </summary>
        protected static string GetRowTotalFormula(AggregateFunc aggregateFunc, int col1, int col2)
        {
            // Offsets are relative R1C1 columns, so col1 = -3 and col2 = -1 cover the three cells
            // to the left. A reversed range yields no formula.
            if (col1 > col2)
                return "";

            return aggregateFunc switch
            {
                AggregateFunc.Sum => $"=SUM(RC[{col1}]:RC[{col2}])",
                AggregateFunc.Avg => $"=SUM(RC[{col1}]:RC[{col2}])/COUNT(RC[{col1}]:RC[{col2}])",
                AggregateFunc.Min => $"=MIN(RC[{col1}]:RC[{col2}])",
                AggregateFunc.Max => $"=MAX(RC[{col1}]:RC[{col2}])",
                _ => ""
            };
        }
    }
}
