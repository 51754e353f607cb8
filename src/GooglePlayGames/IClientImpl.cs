/*
 * Declares the platform hooks a Play Games client needs: building platform and token
 * configuration, loading player stats through a native API client pointer with a status-coded
 * callback, and positioning popups by gravity.
 */
namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Events;
    using GooglePlayGames.BasicApi.Multiplayer;
    using GooglePlayGames.Native;
    using GooglePlayGames.Native.PInvoke;

    using UnityEngine.SocialPlatforms;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
        TokenClient CreateTokenClient(bool reset);
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
