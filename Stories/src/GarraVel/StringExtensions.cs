using System;

namespace GarraVel
{
    public static class StringExtensions
    {
        /// <summary>
        /// Upper-cases the first letter and lower-cases the rest, e.g. "jOHN" gives "John".
        /// Null and empty are returned as they are.
        /// </summary>
        public static string ToSentenceCase(this string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Substring(0, 1).ToUpper() + value.Substring(1).ToLower();
        }
    }
}
