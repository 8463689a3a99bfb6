/*
 * Converts doubles to and from invariant-culture text. The "r" round-trip format keeps enough
 * digits to parse back to the same value.
 */
namespace Cyleno.MP.Toolkit
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Double extensions.
    /// </summary>
    public static class DoubleExt
    {
        public static string Serialize(double value)
        {
            return value.ToString("r", CultureInfo.InvariantCulture);
        }

        public static double Deserialize(string value)
        {
            if (value == null)
            {
                // A null string reads as NaN, while malformed text makes double.Parse throw.
                return double.NaN;
            }

            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
