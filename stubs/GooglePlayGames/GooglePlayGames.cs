// Stand-in for the Google Play Games plugin and Google Play services types that src/ names but
// does not hold, written for this project from those files: types only, as src/ calls no
// member of them (the game signs in through no one of them).
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
    }

    public class PlayerStats
    {
    }

    public enum CommonStatusCodes
    {
    }

    public enum ResponseStatus
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames
{
    public interface TokenClient
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
