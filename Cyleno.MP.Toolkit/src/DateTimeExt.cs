/*
 * Returns the earlier or later of two DateTime values. On a tie the first argument is returned,
 * and comparison uses ticks only, ignoring Kind.
 */
using System;

namespace Cyleno.MP.Toolkit
{
    public static class DateTimeExt
    {
        public static DateTime Min(DateTime value1, DateTime value2)
        {
            return value1 <= value2 ? value1 : value2;
        }

        public static DateTime Max(DateTime value1, DateTime value2)
        {
            return value1 >= value2 ? value1 : value2;
        }
    }
}
