/*
 * Converts values to double and back to text with the invariant culture, so "1.5" reads as 1.5
 * whatever the machine's locale.
 */
using System;
using System.Globalization;

namespace Common
{
    public class DoubleHelper
    {
        public static double CICDbl(object input)
        {
            return Convert.ToDouble(input, CultureInfo.InvariantCulture);
        }

        public static string CICDbl2Str(object input)
        {
            return Convert.ToDouble(input, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
