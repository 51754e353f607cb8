/*
 * Declares a stats service whose load call takes an API client and a flag and returns a pending
 * result.
 */
using System;

using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, Boolean arg_bool_2);
    }
}
