namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Various common static methods related to the "noogler" classes. These are put in a
    /// separate class to keep the "noolger" classes clean so they are easier to inspect by
    /// looking at them.
    /// </summary>
    public class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive codes count as success; zero and negative mean failure.
            return (int)status > 0;
        }
    }
}
