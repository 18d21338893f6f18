namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A player in a real-time multiplayer match.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Internal, so only the plugin's own code creates players.
        /// </summary>
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
