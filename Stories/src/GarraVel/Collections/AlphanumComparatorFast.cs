using System.Collections.Generic;

namespace GarraVel.Collections
{
    /// <summary>
    /// Compares strings so that runs of digits are ordered by their numeric value.
    /// </summary>
    public class AlphanumComparatorFast : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            string s1 = x;
            // A null on either side counts as equal to anything, so nulls do not sort
            // consistently.
            if (s1 == null)
            {
                return 0;
            }
            string s2 = y;
            if (s2 == null)
            {
                return 0;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // collect all characters before a number
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                    else
                    {
                        break;
                    }
                }
                while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                // collect all characters before a number
                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                    else
                    {
                        break;
                    }
                }
                while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                string str2 = new string(space2);

                int result;

                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // Digit chunks compare by value, so "9" sorts before "10". Runs of any length
                    // and non-ASCII digits (accepted by char.IsDigit) compare by their digit values.
                    result = CompareNumericChunks(space1, loc1, space2, loc2);
                }
                else
                {
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }
            // When all compared chunks are equal, the shorter string sorts first. Example: "a1"
            // against "a1b" gives 2 - 3 = -1.
            return len1 - len2;
        }

        private static int CompareNumericChunks(char[] a, int lenA, char[] b, int lenB)
        {
            int startA = 0;
            while (startA < lenA - 1 && char.GetNumericValue(a[startA]) == 0)
            {
                startA++;
            }
            int startB = 0;
            while (startB < lenB - 1 && char.GetNumericValue(b[startB]) == 0)
            {
                startB++;
            }
            int result = (lenA - startA).CompareTo(lenB - startB);
            for (int i = 0; result == 0 && i < lenA - startA; i++)
            {
                result = char.GetNumericValue(a[startA + i]).CompareTo(char.GetNumericValue(b[startB + i]));
            }
            return result;
        }
    }
}
