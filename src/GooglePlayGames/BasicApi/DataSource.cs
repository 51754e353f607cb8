namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    /// <summary>
    /// Data source.
    /// </summary>
    public enum DataSource
    {
        /// <summary>Prefer cached data, and fallback to network data.</summary>
        ReadCacheOrNetwork = 0,

        /// <summary>Prefer network data, and fallback to cached data.</summary>
        ReadNetworkOnly = 1
    }
    /// <summary>
    /// Values match Android Gravity constants. Combining with | follows Android's rules, so TOP |
    /// CENTER_HORIZONTAL is 49.
    /// </summary>
    public enum Gravity {
        TOP = 48,
        BOTTOM = 80,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1

    }
    public delegate void InvitationReceivedDelegate (Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// Leaderboard scope.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>Public (not social) scope.</summary>
        Public = 1,

        /// <summary>Social scope. Will get scores for players that are friends with the user as well.</summary>
        Social = 2,
    }

    /// <summary>
    /// Leaderboard start indicator.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>Get scores starting with the top score.</summary>
        TopScores = 1,

        /// <summary>Get scores cenetered around the players score.</summary>
        PlayerCentered = 2,
    }

    /// <summary>
    /// Leaderboard time span.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>Daily time period.</summary>
        Daily = 1,

        /// <summary>Weekly time period.</summary>
        Weekly = 2,

        /// <summary>All time time period.</summary>
        AllTime = 3,
    }

    /// <summary>
    /// Unknown is -1, so default(VideoCaptureMode) is File.
    /// </summary>
    public enum VideoCaptureMode {
        Unknown = -1,
        File = 0,
        Stream = 1
    }
    /// <summary>
    /// No member is 0, so default(VideoCaptureOverlayState) is an unnamed value rather than
    /// Unknown.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        Unknown = -1,

        Shown = 1,

        Started = 2,

        Stopped = 3,

        Dismissed = 4
    }
    /// <summary>
    /// Unknown is -1 and SD is 0, so an unassigned level reads as SD.
    /// </summary>
    public enum VideoQualityLevel {
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
