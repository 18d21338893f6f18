/*
 * Key names for stored values: win and loss counts and the last played level.
 */
namespace AppTemplateMaxi
{
    public class StoredDataKeys
    {
        public const string WIN_COUNT = "WIN_COUNT";
        public const string LOOSES_COUNT = "LOOSES_COUNT";
        public const string LAST_PLAYED_LEVEL = "LAST_PLAYED_LEVEL";
    }
}
