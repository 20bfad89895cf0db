using System.Globalization;

namespace AlvoDex.Helper
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reads both ',' and '.' as the decimal separator, so the text must carry no thousands
        /// separator: "12.50" and "12,50" both give 12.5. Empty or unparsable text gives 0.
        /// </summary>
        public static float StringToFloat(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;

            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            float result;
            if (float.TryParse(value.Replace(",", separator).Replace(".", separator), NumberStyles.Float, CultureInfo.CurrentCulture, out result))
                return result;
            return 0;
        }
    }
}
