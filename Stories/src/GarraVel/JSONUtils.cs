namespace GarraVel
{
  /// <summary>
  ///  Provides extension methods for the object type to convert them to JSON-formatted strings.
  /// </summary>
  public static class JSONUtils
  {
    /// <summary>
    ///  Converts the current object to a JSON-formatted string.
    /// </summary>
    /// <param name="humanReadable">If true, generates human-readable output by adding new lines and tabs(identions).</param>
    /// <param name="sortDictionaryEntries">If true, the entries of dictionaries in the resulting JSON string are sorted by their keys.</param>
    /// <param name="humanReadableFormatMaxDepth">Indicate the maximum level of indention to apply when humanReadable is set to true.</param>
    public static string ToJSON(this object data, bool humanReadable = false, bool sortDictionaryEntries = false, int humanReadableFormatMaxDepth = int.MaxValue)
    {
      // An extension on object, so any value, including a null reference, can call it. The indent
      // sequence is always the default tab.
      return JSON.Encode(data, humanReadable, sortDictionaryEntries, humanReadableFormatMaxDepth);
    }
  }
}
