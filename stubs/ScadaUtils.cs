// Stand-in for the host's library: the common utilities that the report builder calls.
using System.Globalization;
using System.Xml;

namespace Scada
{
    /// <summary>
    /// Provides the common utilities.
    /// </summary>
    public static class ScadaUtils
    {
        /// <summary>
        /// Gets the text of the child node, or null if the node is missing.
        /// </summary>
        private static string GetChildText(XmlNode parentNode, string childName)
        {
            return parentNode.SelectSingleNode(childName)?.InnerText;
        }

        /// <summary>
        /// Gets the value of the attribute, or null if the attribute is missing.
        /// </summary>
        private static string GetAttrText(XmlElement xmlElem, string attrName)
        {
            return xmlElem.HasAttribute(attrName) ? xmlElem.GetAttribute(attrName) : null;
        }

        /// <summary>
        /// Parses the text, giving the default value if the text is missing.
        /// </summary>
        private static T Parse<T>(string text, T defaultValue, Func<string, T> parse)
        {
            return text == null ? defaultValue : parse(text.Trim());
        }

        /// <summary>
        /// Parses the enumeration value, giving the default value if the text is missing or unknown.
        /// </summary>
        private static T ParseEnum<T>(string text, T defaultValue) where T : struct, Enum
        {
            return Enum.TryParse(text?.Trim(), true, out T value) ? value : defaultValue;
        }

        /// <summary>
        /// Gets the child node text.
        /// </summary>
        public static string GetChildAsString(XmlNode parentNode, string childName, string defaultValue = "")
        {
            return GetChildText(parentNode, childName) ?? defaultValue;
        }

        /// <summary>
        /// Gets the child node value as a boolean.
        /// </summary>
        public static bool GetChildAsBool(XmlNode parentNode, string childName, bool defaultValue = false)
        {
            return Parse(GetChildText(parentNode, childName), defaultValue, bool.Parse);
        }

        /// <summary>
        /// Gets the child node value as an integer.
        /// </summary>
        public static int GetChildAsInt(XmlNode parentNode, string childName, int defaultValue = 0)
        {
            return Parse(GetChildText(parentNode, childName), defaultValue,
                s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the child node value as a time span.
        /// </summary>
        public static TimeSpan GetChildAsTimeSpan(XmlNode parentNode, string childName, TimeSpan defaultValue = default)
        {
            return Parse(GetChildText(parentNode, childName), defaultValue,
                s => TimeSpan.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the child node value as an enumeration value.
        /// </summary>
        public static T GetChildAsEnum<T>(XmlNode parentNode, string childName, T defaultValue) where T : struct, Enum
        {
            return ParseEnum(GetChildText(parentNode, childName), defaultValue);
        }

        /// <summary>
        /// Gets the attribute value.
        /// </summary>
        public static string GetAttrAsString(XmlElement xmlElem, string attrName, string defaultValue = "")
        {
            return GetAttrText(xmlElem, attrName) ?? defaultValue;
        }

        /// <summary>
        /// Gets the attribute value as a boolean.
        /// </summary>
        public static bool GetAttrAsBool(XmlElement xmlElem, string attrName, bool defaultValue = false)
        {
            return Parse(GetAttrText(xmlElem, attrName), defaultValue, bool.Parse);
        }

        /// <summary>
        /// Gets the attribute value as an integer.
        /// </summary>
        public static int GetAttrAsInt(XmlElement xmlElem, string attrName, int defaultValue = 0)
        {
            return Parse(GetAttrText(xmlElem, attrName), defaultValue,
                s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the attribute value as an enumeration value.
        /// </summary>
        public static T GetAttrAsEnum<T>(XmlElement xmlElem, string attrName, T defaultValue) where T : struct, Enum
        {
            return ParseEnum(GetAttrText(xmlElem, attrName), defaultValue);
        }

        /// <summary>
        /// Gets the dictionary value as a string.
        /// </summary>
        public static string GetValueAsString(IDictionary<string, object> dict, string key, string defaultValue)
        {
            return dict != null && dict.TryGetValue(key, out object value) && value != null
                ? value.ToString()
                : defaultValue;
        }

        /// <summary>
        /// Parses a range of integers such as "1-3, 5", which gives 1, 2, 3, 5.
        /// Returns null if the string is invalid, or empty and empty is not allowed.
        /// </summary>
        public static IList<int> ParseRange(string s, bool allowEmpty, bool distinct)
        {
            List<int> list = [];

            if (string.IsNullOrWhiteSpace(s))
                return allowEmpty ? list : null;

            foreach (string part in s.Split(','))
            {
                string[] bounds = part.Split('-');

                if (bounds.Length > 2 ||
                    !int.TryParse(bounds[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int start) ||
                    !int.TryParse(bounds[^1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int end) ||
                    start > end)
                {
                    return null;
                }

                for (int val = start; val <= end; val++)
                {
                    list.Add(val);
                }
            }

            return distinct ? list.Distinct().ToList() : list;
        }

        /// <summary>
        /// Parses the date and time written in XML.
        /// </summary>
        public static DateTime XmlParseDateTime(string s)
        {
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the first string that is not empty.
        /// </summary>
        public static string FirstNonEmpty(this string s1, string s2)
        {
            return string.IsNullOrEmpty(s1) ? s2 : s1;
        }

        /// <summary>
        /// Converts the date and time to a string in the specified culture.
        /// </summary>
        public static string ToLocalizedString(this DateTime dateTime, CultureInfo culture)
        {
            return dateTime.ToString("G", culture);
        }

        /// <summary>
        /// Converts the date to a string in the specified culture.
        /// </summary>
        public static string ToLocalizedDateString(this DateTime dateTime, CultureInfo culture)
        {
            return dateTime.ToString("d", culture);
        }
    }
}
