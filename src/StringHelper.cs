using System;
using System.Globalization;

namespace EvdeFen
{
    public static class StringHelper
    {
        /// <summary>
        /// Reads a COLLADA list such as "0.5 1 -2" into its numbers, in the invariant culture.
        /// </summary>
        public static float[] ConvertStringToFloatArray(string text)
        {
            string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return values;
        }
    }
}
