// Stand-in for TabTale's publishing plugins (TabTale, TabTale.Publishing, TabTale.Analytics), written for this project from their callers.
// Rewarded ads, interstitial locations, rate-us, analytics, network check. No ad network, store or server: they record what they
// were asked and answer "not ready" / "not watched".
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale.Publishing;

namespace TabTale
{
    public enum GameElementType
    {
        State
    }

    // What a rewarded ad is asked for: an element's type, its key and an amount.
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;

        public GameElementData(GameElementType type, string key, int value = 0)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }
    }

    public class RequestRewardedAdsSignal : Signal<GameElementData>
    {
    }

    // Whether the ad was watched to the end, and what it was asked for.
    public class RewardedAdResultSignal : Signal<bool, GameElementData>
    {
    }

    public enum ApplicationLocation
    {
        SessionStart,
        Interstitial,
        SceneTransitions
    }

    public interface IRateUsService
    {
    }

    public class RateUsService : IRateUsService
    {
        public bool NeverShow { get; set; }
    }

    public class NetworkCheck
    {
        // This stand-in has no network.
        public bool HasInternetConnection()
        {
            return false;
        }
    }
}

namespace TabTale.Publishing
{
    public class RewardedAdReadySignal : Signal<bool>
    {
    }

    public class RequestInterstitialSignal : Signal
    {
    }

    public class LocationResult
    {
        public ApplicationLocation location;

        public LocationResult(ApplicationLocation location)
        {
            this.location = location;
        }
    }

    // Dispatched when a location's ad closes (at once here, nothing is shown).
    public class LocationClosedSignal : Signal<LocationResult>
    {
    }

    public interface IRewardedAds
    {
        bool IsAdReady();
    }

    // Not ready unless a test's own SetAdReady says so; a request is recorded and answered "not watched".
    public class RewardedAds : IRewardedAds
    {
        [Inject]
        public RequestRewardedAdsSignal requestSignal { get; set; }
        [Inject]
        public RewardedAdResultSignal resultSignal { get; set; }
        [Inject]
        public RewardedAdReadySignal readySignal { get; set; }

        public readonly List<GameElementData> requests = new List<GameElementData>();
        private bool ready;

        [PostConstruct]
        public void Listen()
        {
            requestSignal.AddListener(OnRequest);
        }

        public bool IsAdReady()
        {
            return ready;
        }

        public void SetAdReady(bool isReady)
        {
            ready = isReady;
            readySignal.Dispatch(isReady);
        }

        private void OnRequest(GameElementData data)
        {
            requests.Add(data);
            resultSignal.Dispatch(false, data);
        }
    }

    public interface ILocationManager
    {
        bool IsReady(ApplicationLocation location);
        void Show(ApplicationLocation location);
    }

    // No location is ever ready; each one asked to show is recorded and closes at once.
    public class LocationManager : ILocationManager
    {
        [Inject]
        public LocationClosedSignal closedSignal { get; set; }
        [Inject]
        public RequestInterstitialSignal requestInterstitialSignal { get; set; }

        public readonly List<ApplicationLocation> shown = new List<ApplicationLocation>();

        [PostConstruct]
        public void Listen()
        {
            requestInterstitialSignal.AddListener(() => Show(ApplicationLocation.Interstitial));
        }

        public bool IsReady(ApplicationLocation location)
        {
            return false;
        }

        public void Show(ApplicationLocation location)
        {
            shown.Add(location);
            closedSignal.Dispatch(new LocationResult(location));
        }
    }
}

namespace TabTale.Analytics
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed);
        void EndLogEvent(string eventName, Dictionary<string, object> parameters);
    }

    // Sends nothing; keeps every event logged, and the timed events ended.
    public class AnalyticsService : IAnalyticsService
    {
        public readonly List<(string name, Dictionary<string, object> parameters, bool timed)> events =
            new List<(string, Dictionary<string, object>, bool)>();
        public readonly List<string> endedEvents = new List<string>();

        public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed)
        {
            events.Add((eventName, new Dictionary<string, object>(parameters), timed));
        }

        public void EndLogEvent(string eventName, Dictionary<string, object> parameters)
        {
            endedEvents.Add(eventName);
        }
    }
}
