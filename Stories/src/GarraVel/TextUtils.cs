using System.Globalization;

namespace GarraVel
{
    public static class TextUtils
    {
        /// <summary>
        /// Round-trip text of a double, so parsing it back gives the same value.
        /// </summary>
        public static string PreciseToString(double value)
        {
            return value.ToString("R", CultureInfo.CurrentCulture);
        }
    }
}
