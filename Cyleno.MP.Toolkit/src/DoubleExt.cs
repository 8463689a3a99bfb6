namespace Cyleno.MP.Toolkit
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Double extensions.
    /// </summary>
    public static class DoubleExt
    {
        /// <summary>
        /// The "r" round-trip format with the invariant culture means Deserialize gives back the
        /// same double.
        /// </summary>
        public static string Serialize(double value)
        {
            var culture = CultureInfo.InvariantCulture;

            return value.ToString("r", culture);
        }

        /// <summary>
        /// Null maps to NaN. Any other text goes to double.Parse and throws if it is malformed.
        /// </summary>
        public static double Deserialize(string value)
        {
            if (value == null)
            {
                return double.NaN;
            }

            var culture = CultureInfo.InvariantCulture;

            return double.Parse(value, culture);
        }
    }
}
