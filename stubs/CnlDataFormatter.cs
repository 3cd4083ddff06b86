// Stand-in for the host's library: formats channel values for display.
using System.Globalization;
using Scada.Data.Entities;
using Scada.Data.Models;

namespace Scada
{
    /// <summary>
    /// Represents a formatted channel value.
    /// </summary>
    public class CnlDataFormatted
    {
        /// <summary>
        /// Gets or sets the displayed value.
        /// </summary>
        public string DispVal { get; set; } = "";

        /// <summary>
        /// Gets or sets the colors: the first one is the text color.
        /// </summary>
        public string[] Colors { get; set; } = [];
    }

    /// <summary>
    /// Formats channel values.
    /// </summary>
    public class CnlDataFormatter
    {
        /// <summary>
        /// The text of an undefined value.
        /// </summary>
        public const string NoValue = "—";
        /// <summary>
        /// The text color of a value whose status is other than 1, defined.
        /// </summary>
        public const string StatusColor = "Red";

        /// <summary>
        /// Describes the result of the last formatting.
        /// </summary>
        public class ResultInfo
        {
            /// <summary>
            /// Gets a value indicating whether the value was formatted as a number.
            /// </summary>
            public bool IsFloat { get; init; }
        }


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CnlDataFormatter(ConfigDatabase configDatabase, TimeZoneInfo timeZone)
        {
            ConfigDatabase = configDatabase;
            TimeZone = timeZone;
        }


        /// <summary>
        /// Gets the configuration database.
        /// </summary>
        public ConfigDatabase ConfigDatabase { get; }

        /// <summary>
        /// Gets the time zone.
        /// </summary>
        public TimeZoneInfo TimeZone { get; }

        /// <summary>
        /// Gets or sets the culture of the formatted values.
        /// </summary>
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets the information about the last formatting.
        /// </summary>
        public ResultInfo LastResultInfo { get; private set; } = new();


        /// <summary>
        /// Formats the channel value with two decimal digits. The channels here have no units, so
        /// appendUnit changes nothing.
        /// </summary>
        public CnlDataFormatted FormatCnlData(CnlData cnlData, Cnl cnl, bool appendUnit)
        {
            bool isFloat = cnlData.IsDefined && !double.IsNaN(cnlData.Val);
            LastResultInfo = new ResultInfo { IsFloat = isFloat };

            return new CnlDataFormatted
            {
                DispVal = isFloat ? cnlData.Val.ToString("N2", Culture) : NoValue,
                Colors = cnlData.Stat != 1 ? [StatusColor] : []
            };
        }
    }
}
