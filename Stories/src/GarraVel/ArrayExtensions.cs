/*
 * Extension that reports whether a string array holds any null or empty element; a null or
 * zero-length array counts as holding none.
 */
namespace GarraVel
{
    public static class ArrayExtensions
    {
        public static bool ContainsNullOrEmpty(this string[] array)
        {
            if (array == null || array.Length == 0)
            {
                return false;
            }

            int n = array.Length;
            for (int i = 0; i < n; ++i)
            {
                if (string.IsNullOrEmpty(array[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }


}
