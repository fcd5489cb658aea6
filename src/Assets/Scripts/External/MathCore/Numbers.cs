/*
 * Clamps an integer into the inclusive range from min to max.
 */
using System;

namespace MathCore
{
    public static class Numbers
    {
        public static int Clamp(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
