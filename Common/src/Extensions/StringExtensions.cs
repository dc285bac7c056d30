/*
 * String helpers that format under the invariant or current culture, parse ints leniently with a
 * fallback, and wrap text in brackets or quotes with embedded quotes doubled.
 */
namespace Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Interpolation, uses InvariantCulture
        /// </summary>
        public static string F(this string formatString, params object[] parameters)
        {
            // Null, empty or whitespace format text returns an empty string and ignores the
            // parameters.
            if (string.IsNullOrWhiteSpace(formatString))
            {
                return string.Empty;
            }

            return string.Format(System.Globalization.CultureInfo.InvariantCulture, formatString, parameters);
        }

        /// <summary>
        /// Interpolation, uses CurrentCulture
        /// </summary>
        public static string FC(this string formatString, params object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(formatString))
            {
                return string.Empty;
            }

            return string.Format(System.Globalization.CultureInfo.CurrentCulture, formatString, parameters);
        }

        public static object ToInt(this string stringToConvert, int defaultValue = 0)
        {
            if (string.IsNullOrWhiteSpace(stringToConvert))
            {
                return defaultValue;
            }

            // TryParse sets value to 0 on failure, so defaultValue is returned explicitly. For
            // example, "12a" gives defaultValue, while " 12 " parses to 12.
            if (!int.TryParse(stringToConvert, out var value))
            {
                return defaultValue;
            }

            return value;
        }

        public static string InBrackets(this string sourceString)
        {
            return "[" + sourceString + "]";
        }

        public static string InSingleQuotes(this string sourceString)
        {
            // Embedded single quotes are doubled, so O'Neil becomes 'O''Neil'. A null source
            // throws here, whereas InBrackets yields [].
            return "'" + sourceString.Replace("'", "''") + "'";
        }

        public static string InDoubleQuotes(this string sourceString)
        {
            return "\"" + sourceString.Replace("\"", "\"\"") + "\"";
        }
    }
}
