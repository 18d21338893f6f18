/*
 * Converts between JSON text and plain .NET objects in both directions. Decoding walks a char
 * array with one index passed by reference. DecodeValue looks at the first non-whitespace
 * character and hands off to the object, array, string or literal/number decoder, which recurse
 * back into DecodeValue and report failure through a shared error flag. Objects come back as
 * Dictionary<object, object>, arrays as List<object>, integers as long or ulong, and other numbers
 * as double. Encoding dispatches on the runtime type of each value and appends to one
 * StringBuilder carried in a Builder struct, together with the formatting options and the current
 * indentation depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GarraVel
{

  public static class JSON
  {
    public static bool VerboseLog = true;

    /// <summary>
    ///  Parses the JSON-formatted string given by <paramref name="data"/>
    ///  and returns the result as either a Dictionary &lt;object, object&gt;,
    ///  a List&lt;object&gt; or fundamental data type object such as a double, a
    ///  string or a bool.
    /// </summary>
    /// <param name="data">The JSON-formatted string to parse.</param>
    public static object Decode(string data)
    {
      if (data == null)
      {
        return null;
      }

      // The input is copied once into a char array that every decoder indexes directly.
      char[] dataArray = data.ToCharArray();

      // One builder is reused by every DecodeString call in this parse. This works because each
      // string is finished with ToString before the next one starts, and strings never nest.
      StringBuilder builder = new StringBuilder(DEFAULT_STRING_BUILDER_INITIAL_CAPACITY);

      int streamIndex = 0;
      bool error = false;

      // The error flag is not returned. On failure the caller gets null, or the partial structure
      // built before the failing value.
      return DecodeValue(builder, dataArray, ref streamIndex, ref error);
    }

    private static object DecodeValue(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      SkipWhiteSpaces(data, ref streamIndex);

      // Empty or all-whitespace input, or a value missing at the end of the text, yields null.
      if (streamIndex >= data.Length)
      {
        return null;
      }

      switch (data[streamIndex])
      {
        case '{':
          return DecodeObject(builder, data, ref streamIndex, ref error);
        case '[':
          return DecodeArray(builder, data, ref streamIndex, ref error);
        case '"':
          return DecodeString(builder, data, ref streamIndex, ref error);
        // Anything else is tried as true, false, null or a number.
        default:
          return DecodeOther(builder, data, ref streamIndex, ref error);
      }
    }

    /// <summary>
    /// Reads an object starting at its '{' and leaves streamIndex just past the matching '}'.
    /// </summary>
    private static Dictionary<object, object> DecodeObject(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      ++streamIndex;

      Dictionary<object, object> result = new Dictionary<object, object>();

      while (true)
      {
        // Commas are skipped together with whitespace, so entries need no separator and repeated
        // commas are ignored; for example {"a":1,,"b":2} gives two entries.
        SkipWhiteSpacesAndComa(data, ref streamIndex);

        // Running out of input before the closing brace sets the error and discards the entries
        // read so far.
        if (streamIndex >= data.Length)
        {
          error = true;
          return null;
        }

        char currentChar = data[streamIndex];

        if (currentChar == '}')
        {
          ++streamIndex;
          break;
        }

        // The key is decoded as any value, so a non-string key such as a number is accepted and
        // kept with its decoded type.
        object key = DecodeValue(builder, data, ref streamIndex, ref error);

        if (error)
        {
          break;
        }

        SkipWhiteSpaces(data, ref streamIndex);

        // Reads and consumes the one character that must separate the key from its value.
        if ((currentChar = data[streamIndex++]) != ':')
        {
          error = true;
          return null;
        }

        object valueObj = DecodeValue(builder, data, ref streamIndex, ref error);

        if (error)
        {
          break;
        }

        // A key that decodes to null (the literal null) is read, but its entry is dropped. A null
        // value with a non-null key is stored, and a repeated key keeps its last value.
        if (key != null)
        {
          result[key] = valueObj;
        }
      }

      return result;
    }

    /// <summary>
    /// Reads an array from its '[' to just past the matching ']', with the same comma and
    /// end-of-input rules as DecodeObject.
    /// </summary>
    private static List<object> DecodeArray(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      ++streamIndex;

      List<object> result = new List<object>();

      while (true)
      {
        SkipWhiteSpacesAndComa(data, ref streamIndex);

        if (streamIndex >= data.Length)
        {
          error = true;
          return null;
        }

        char currentChar = data[streamIndex];

        if (currentChar == ']')
        {
          ++streamIndex;
          break;
        }

        object entry = DecodeValue(builder, data, ref streamIndex, ref error);

        if (error)
        {
          break;
        }

        // Null entries are dropped, so [1,null,2] decodes to a list of two items.
        if (entry != null)
        {
          result.Add(entry);
        }
      }
      return result;
    }

    /// <summary>
    /// Reads a quoted string starting at its opening quote, translates backslash escapes, and
    /// leaves streamIndex past the closing quote.
    /// </summary>
    private static string DecodeString(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      ++streamIndex;

      // Clears the text left from the previous string.
      builder.Remove(0, builder.Length);

      while (true)
      {
        if (streamIndex >= data.Length)
        {
          error = true;
          return null;
        }

        int currentIndex = streamIndex++;

        char currentChar = data[currentIndex];

        if (currentChar == '"')
        {
          break;
        }

        // Any character other than a backslash, control characters included, is copied as is.
        if (currentChar != '\\')
        {
          builder.Append(currentChar);
          continue;
        }

        // A backslash as the last character of the input is an error.
        if (streamIndex >= data.Length)
        {
          error = true;
          return null;
        }

        currentChar = data[streamIndex++];

        if (currentChar == 'u')
        {
          if (streamIndex + 4 <= data.Length)
          {
            int firstHexValue = GetHexValue(data[streamIndex]);
            int secondHexValue = GetHexValue(data[streamIndex + 1]);
            int thirdHexValue = GetHexValue(data[streamIndex + 2]);
            int fourthHexValue = GetHexValue(data[streamIndex + 3]);

            if (firstHexValue < 0 || secondHexValue < 0 || thirdHexValue < 0 || fourthHexValue < 0)
            {
              error = true;
              return null;
            }

            int charVal = (firstHexValue << 12) | (secondHexValue << 8) | (thirdHexValue << 4) | fourthHexValue;

            try
            {
              // Each escape is appended as one UTF-16 code unit, so an escaped surrogate pair
              // becomes the original character.
              builder.Append((char)charVal);
            }
            catch (ArgumentOutOfRangeException)
            {
              error = true;
              return null;
            }

            // Moves past the four hex digits, which were read by offset without advancing the
            // index.
            streamIndex += 4;
          }
          else
          {
            error = true;
            return null;
          }
        }
        else
        {
          switch (currentChar)
          {
            case '"':
              builder.Append('"');
              break;
            case '\\':
              builder.Append('\\');
              break;
            case '/':
              builder.Append('/');
              break;
            case 'b':
              builder.Append('\b');
              break;
            case 'f':
              builder.Append('\f');
              break;
            case 'n':
              builder.Append('\n');
              break;
            case 'r':
              builder.Append('\r');
              break;
            case 't':
              builder.Append('\t');
              break;
            // Any other escaped character is an error.
            default:
              error = true;
              return null;
              }
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Matches only the letters of a keyword, so any characters after it are left for the caller. A
    /// literal null comes back as null, the same as a missing value.
    /// </summary>
    private static object DecodeOther(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      if (streamIndex + 4 <= data.Length && data[streamIndex] == 't' && data[streamIndex + 1] == 'r' && data[streamIndex + 2] == 'u' && data[streamIndex + 3] == 'e')
      {
        streamIndex += 4;
        return true;
      }
      if (streamIndex + 5 <= data.Length && data[streamIndex] == 'f' && data[streamIndex + 1] == 'a' && data[streamIndex + 2] == 'l' && data[streamIndex + 3] == 's' && data[streamIndex + 4] == 'e')
      {
        streamIndex += 5;
        return false;
      }
      if (streamIndex + 4 <= data.Length && data[streamIndex] == 'n' && data[streamIndex + 1] == 'u' && data[streamIndex + 2] == 'l' && data[streamIndex + 3] == 'l')
      {
        streamIndex += 4;
        return null;
      }
      // Everything not matched above, including unknown words, falls through to number parsing.
      return DecodeNumber(builder, data, ref streamIndex, ref error);
    }

    /// <summary>
    /// Collects the longest run of number characters and picks the target type from them: any '.',
    /// 'e' or 'E' gives a double; otherwise a '-' gives a long; otherwise a ulong. For example
    /// "-12" gives -12L, "12" gives 12UL and "1.5e3" gives 1500.0.
    /// </summary>
    private static object DecodeNumber(StringBuilder builder, char[] data, ref int streamIndex, ref bool error)
    {
      bool isFloatingPoint = false;
      bool isSigned = false;
      int initialIndex = streamIndex;

      int currentIndex = streamIndex;

      while (currentIndex < data.Length)
      {
        char currentChar;
        if (VALID_NUMBER_CHARACTERS.IndexOf(currentChar = data[currentIndex]) < 0)
        {
          break;
        }
        if (!isFloatingPoint && FLOATING_POINT_NUMBER_TYPICAL_CHARACTERS.IndexOf(currentChar) >= 0)
        {
          isFloatingPoint = true;
        }
        // The sign only matters while the value is still an integer; once a floating-point
        // character has been seen, the result is a double anyway.
        if (!isSigned && !isFloatingPoint && SIGNED_NUMBER_TYPICAL_CHARACTERS.IndexOf(currentChar) >= 0)
        {
          isSigned = true;
        }
        ++currentIndex;
      }

      int lastValidNumberCharIndex = currentIndex;

      int length = lastValidNumberCharIndex - initialIndex;

      if (length < 0)
      {
        error = true;
        return null;
      }

      // The index moves past the run even when the conversion below fails.
      streamIndex = currentIndex;

      string floatOrIntStr = new string(data, initialIndex, length);

      // An empty run, as for an unknown word like xyz, makes the conversion throw FormatException
      // and so sets the error flag.
      try
      {
        if (isFloatingPoint)
        {
          // Invariant culture makes '.' the decimal separator regardless of the device locale.
          return Convert.ToDouble(floatOrIntStr, CultureInfo.InvariantCulture);
        }
        else if (isSigned)
        {
          return Convert.ToInt64(floatOrIntStr);
        }
        else
        {
          return Convert.ToUInt64(floatOrIntStr);
        }
      }
      catch (FormatException)
      {
        error = true;
        return null;
      }
      catch (OverflowException)
      {
        // An integer outside its type's range, such as 99999999999999999999, becomes
        // double.MaxValue, or double.MinValue when the text starts with '-'.
        if (data[initialIndex] == '-')
        {
          return double.MinValue;
        }
        else
        {
          return double.MaxValue;
        }
      }
    }

    /// <summary>
    /// The four whitespace characters JSON allows between tokens.
    /// </summary>
    private const string WHITE_SPACES = " \t\n\r";

    private static void SkipWhiteSpaces(char[] data, ref int streamIndex)
    {
      while (streamIndex < data.Length && WHITE_SPACES.IndexOf(data[streamIndex]) != -1)
      {
        ++streamIndex;
      }
    }

    /// <summary>
    /// The same set plus the comma, used by the object and array loops to skip separators.
    /// </summary>
    private const string WHITE_SPACES_AND_COMA = " \t\n\r,";

    private static void SkipWhiteSpacesAndComa(char[] data, ref int streamIndex)
    {
      while (streamIndex < data.Length && WHITE_SPACES_AND_COMA.IndexOf(data[streamIndex]) != -1)
      {
        ++streamIndex;
      }
    }

    private const string WHITE_SPACES_AND_COLON = " \t\n\r,";

    private static void SkipWhiteSpacesAndColon(char[] data, ref int streamIndex)
    {
      while (streamIndex < data.Length && WHITE_SPACES_AND_COMA.IndexOf(data[streamIndex]) != -1)
      {
        ++streamIndex;
      }
    }

    /// <summary>
    /// Encoding state passed by value to each Encode overload. Each nested call therefore gets its
    /// own copy of currentIdention, and changes to the depth never leak back to the caller.
    /// </summary>
    private struct Builder
    {
      public StringBuilder stringBuilder;
      public bool humanReadable;
      public bool sortDictionaryEntries;
      /// <summary>
      /// Current nesting depth; AppendIdention writes identionSequence this many times.
      /// </summary>
      public int currentIdention;
      /// <summary>
      /// Containers at this depth or deeper are written on one line even when humanReadable is set.
      /// </summary>
      public int humanReadableFormatMaxDepth;
      public string identionSequence;
    }

    /// <summary>
    /// Characters a number run may contain; their order and validity are checked only by the
    /// Convert call.
    /// </summary>
    private const string VALID_NUMBER_CHARACTERS = "+-.0123456789eE";
    private const string FLOATING_POINT_NUMBER_TYPICAL_CHARACTERS = ".eE";
    private const string SIGNED_NUMBER_TYPICAL_CHARACTERS = "-";

    private const int DEFAULT_STRING_BUILDER_INITIAL_CAPACITY = 4096;

    /// <summary>
    ///  Converts the <paramref name="data"/> object to a JSON-formatted string.
    /// </summary>
    /// <param name="data">The object to convert to a JSON-formatted string.</param>
    /// <param name="humanReadable">If true, generates human-readable output by adding new lines and tabs(identions).</param>
    /// <param name="sortDictionaryEntries">If true, the entries of dictionaries in the resulting JSON string are sorted by their keys.</param>
    /// <param name="humanReadableFormatMaxDepth">Indicate the maximum level of indention to apply when humanReadable is set to true.</param>
    /// <param name="identionSequence">The string to append to the result string for each level of identation.</param>
    public static string Encode(object data, bool humanReadable = false, bool sortDictionaryEntries = false, int humanReadableFormatMaxDepth = int.MaxValue, string identionSequence = "\t")
    {
      Builder builder = new Builder();

      builder.stringBuilder = new StringBuilder(DEFAULT_STRING_BUILDER_INITIAL_CAPACITY);

      builder.humanReadable = humanReadable;
      builder.sortDictionaryEntries = sortDictionaryEntries;
      // Starts at zero. The top-level container raises it to one, so its entries get one
      // identionSequence each.
      builder.currentIdention = 0;
      builder.identionSequence = identionSequence;

      builder.humanReadableFormatMaxDepth = humanReadableFormatMaxDepth;

      Encode(data, builder);

      return builder.stringBuilder.ToString();
    }

    /// <summary>
    /// Chooses an output form by runtime type, and the order of checks matters. A string is checked
    /// before IList and IEnumerable because a string is enumerable, and IList comes before
    /// IEnumerable so lists use the indexed loop. A type that is both enumerable and ISerializable
    /// is written as an array. Any type not listed, such as byte, decimal, char or an enum, is
    /// written as its quoted ToString text, so (byte)5 becomes "5".
    /// </summary>
    private static void Encode(object data, Builder builder)
    {
      if (data == null)
      {
        builder.stringBuilder.Append("null");
      }
      else if (data is IDictionary)
      {
        Encode(data as IDictionary, builder);
      }
      else if (data is string)
      {
        Encode(data as string, builder);
      }
      else if (data is IList)
      {
        Encode(data as IList, builder);
      }
      else if (data is IEnumerable)
      {
        Encode(data as IEnumerable, builder);
      }
      else if (data is ISerializable)
      {
        // The result of Serialize() is encoded recursively in place of the object itself.
        Encode((data as ISerializable).Serialize(), builder);
      }
      else if (data is bool)
      {
        Encode((bool)data, builder);
      }
      else if (data is long)
      {
        Encode((long)data, builder);
      }
      else if (data is int)
      {
        Encode((long)((int)data), builder);
      }
      else if (data is short)
      {
        Encode((long)((short)data), builder);
      }
      else if (data is ulong)
      {
        // ulong keeps its own overload because values above long.MaxValue do not fit in long.
        Encode((ulong)data, builder);
      }
      else if (data is uint)
      {
        // Every uint value fits in long.
        Encode((long)((uint)data), builder);
      }
      else if (data is ushort)
      {
        Encode((long)((ushort)data), builder);
      }
      else if (data is float)
      {
        Encode((double)((float)data), builder);
      }
      else if (data is double)
      {
        Encode((double)data, builder);
      }
      else
      {
        Encode(data.ToString(), builder);
      }
    }

    /// <summary>
    /// Writes {key:value,...}. In human-readable mode each entry starts on a new line one step
    /// deeper, and the closing brace returns to the parent depth, so an empty dictionary at top
    /// level becomes "{", a newline, then "}".
    /// </summary>
    private static void Encode(IDictionary dictionary, Builder builder)
    {
      StringBuilder stringBuilder = builder.stringBuilder;

      stringBuilder.Append("{");

      bool firstElementAppended = false;

      // With humanReadableFormatMaxDepth 1, the top-level container (depth 0) is indented, but
      // containers inside it (depth 1) are written inline.
      bool indent = builder.humanReadable && builder.currentIdention < builder.humanReadableFormatMaxDepth;

      if (indent)
      {
        ++builder.currentIdention;
      }

      if (builder.sortDictionaryEntries)
      {
        ICollection keys = dictionary.Keys;

        List<object> keyList = new List<object>(keys.Count);
        foreach (object key in keys)
        {
          keyList.Add(key);
        }

        // Sorting uses the default comparer, so all keys must be comparable with one another;
        // mixed key types such as string and long make Sort throw.
        keyList.Sort();
        foreach (object key in keyList)
        {
          object value = dictionary[key];

          if (firstElementAppended)
          {
            stringBuilder.Append(",");
          }
          else
          {
            firstElementAppended = true;
          }

          if (indent)
          {
            stringBuilder.Append('\n');
            AppendIdention(builder);
          }

          // Keys go through the general Encode, so a string key is quoted while a numeric key is
          // written as a bare number.
          Encode(key, builder);
          stringBuilder.Append(':');
          Encode(value, builder);
        }
      }
      else
      {
        // Unsorted output follows the dictionary's own enumeration order.
        IDictionaryEnumerator enumerator = dictionary.GetEnumerator();

        while (enumerator.MoveNext())
        {
          if (firstElementAppended)
          {
            stringBuilder.Append(",");
          }
          else
          {
            firstElementAppended = true;
          }

          if (indent)
          {
            stringBuilder.Append('\n');
            AppendIdention(builder);
          }

          Encode(enumerator.Key, builder);
          stringBuilder.Append(':');
          Encode(enumerator.Value, builder);
        }
      }

      // Restores the parent depth before the closing brace so the brace lines up with the parent's
      // entries.
      if (indent)
      {
        --builder.currentIdention;
        stringBuilder.Append('\n');
        AppendIdention(builder);
      }

      stringBuilder.Append("}");
    }

    /// <summary>
    /// Writes any enumerable that is not a list as an array, walking it once with foreach; the
    /// layout rules match the dictionary encoder.
    /// </summary>
    private static void Encode(IEnumerable collection, Builder builder)
    {
      StringBuilder stringBuilder = builder.stringBuilder;
      stringBuilder.Append("[");

      bool firstElementAppended = false;

      bool indent = builder.humanReadable && builder.currentIdention < builder.humanReadableFormatMaxDepth;

      if (indent)
      {
        ++builder.currentIdention;
      }

      foreach (object obj in collection)
      {
        if (firstElementAppended)
        {
          stringBuilder.Append(",");
        }
        else
        {
          firstElementAppended = true;
        }

        if (indent)
        {
          stringBuilder.Append('\n');
          AppendIdention(builder);
        }

        Encode(obj, builder);
      }

      if (indent)
      {
        --builder.currentIdention;
        stringBuilder.Append('\n');
        AppendIdention(builder);
      }

      stringBuilder.Append("]");
    }

    /// <summary>
    /// Produces the same output as the IEnumerable overload, reading items by index up to the count
    /// taken before the loop.
    /// </summary>
    private static void Encode(IList list, Builder builder)
    {
      StringBuilder stringBuilder = builder.stringBuilder;
      stringBuilder.Append("[");

      bool firstElementAppended = false;

      bool indent = builder.humanReadable && builder.currentIdention < builder.humanReadableFormatMaxDepth;

      if (indent)
      {
        ++builder.currentIdention;
      }

      int listCount = list.Count;
      for (int i = 0; i < listCount; ++i)
      {
        if (firstElementAppended)
        {
          stringBuilder.Append(",");
        }
        else
        {
          firstElementAppended = true;
        }

        if (indent)
        {
          stringBuilder.Append('\n');
          AppendIdention(builder);
        }

        Encode(list[i], builder);
      }

      if (indent)
      {
        --builder.currentIdention;
        stringBuilder.Append('\n');
        AppendIdention(builder);
      }

      stringBuilder.Append("]");
    }

    private static void Encode(string text, Builder builder)
    {
      StringBuilder stringBuilder = builder.stringBuilder;
      stringBuilder.Append("\"");

      char[] charArray = text.ToCharArray();
      foreach (char currentChar in charArray)
      {
        int unicodeValue = Convert.ToInt32(currentChar);
        if (currentChar == '"')
        {
          stringBuilder.Append("\\\"");
        }
        else if (currentChar == '\\')
        {
          stringBuilder.Append("\\\\");
        }
        else if (currentChar == '\b')
        {
          stringBuilder.Append("\\b");
        }
        else if (currentChar == '\f')
        {
          stringBuilder.Append("\\f");
        }
        else if (currentChar == '\n')
        {
          stringBuilder.Append("\\n");
        }
        else if (currentChar == '\r')
        {
          stringBuilder.Append("\\r");
        }
        else if (currentChar == '\t')
        {
          stringBuilder.Append("\\t");
        }
        else if (unicodeValue >= 0x20 && unicodeValue <= 0x7E)
        {
          stringBuilder.Append(currentChar);
        }
        else
        {
          stringBuilder.Append("\\u");
          stringBuilder.Append(Convert.ToString(unicodeValue, 16).PadLeft(4, '0'));
        }
      }

      stringBuilder.Append("\"");
    }
    private static void Encode(bool value, Builder builder)
    {
      builder.stringBuilder.Append(value ? "true" : "false");
    }
    private static void Encode(long number, Builder builder)
    {
      builder.stringBuilder.Append(Convert.ToString(number));
    }

    private static void Encode(ulong number, Builder builder)
    {
      builder.stringBuilder.Append(Convert.ToString(number));
    }

    private static void Encode(double number, Builder builder)
    {
      // Invariant culture keeps '.' as the decimal separator.
      builder.stringBuilder.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
    }

    private static void AppendIdention(Builder builder)
    {
      for (int i = 0; i < builder.currentIdention; ++i)
      {
        builder.stringBuilder.Append(builder.identionSequence);
      }
    }

    /// <summary>
    /// Maps one hex digit in either case to 0 through 15. It returns -1 for anything else, which
    /// DecodeString treats as an error.
    /// </summary>
    private static int GetHexValue(char c)
    {
      if (c >= '0' && c <= '9')
      {
        return (int)(c - '0');
      }
      else if (c >= 'A' && c <= 'F')
      {
        return 10 + (int)(c - 'A');
      }
      else if (c >= 'a' && c <= 'f')
      {
        return 10 + (int)(c - 'a');
      }
      return -1;
    }
  }
}
