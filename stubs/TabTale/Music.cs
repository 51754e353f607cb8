// Stand-in for TabTale's music plugin (TabTale, TabTale.Plugins), written for this project from its callers.
// This machine has no music library: nothing plays, a song is never prepared, the country code comes from the system culture,
// and the player subscribes to no streaming service unless a test's own call sets subscribed.
using System;
using System.Collections.Generic;
using System.Globalization;
using strange.extensions.signal.impl;
using TabTale.Plugins;

namespace TabTale
{
    // A song of the device's music library or the streaming service.
    public class MusicSongInfo
    {
        public string songId = string.Empty;
        public string title = string.Empty;
        public string artist = string.Empty;
        public bool IsSongFromAppleMusic { get; set; }
    }

    // Whether the asked song is ready to play.
    public class MusicSongIsPreparedToPlaySignal : Signal<bool>
    {
    }

    public class MusicManager
    {
        [Inject]
        public MusicSongIsPreparedToPlaySignal preparedSignal { get; set; }
        [Inject]
        public MusicGetCountryCodeFinishedSignal countryCodeSignal { get; set; }
        [Inject]
        public MusicCheckAppleMusicsubscriptionFinishedSignal subscriptionSignal { get; set; }

        // What was asked, in order.
        public readonly List<string> requests = new List<string>();
        public bool loop;
        public bool subscribed;
        public MusicSongInfo songInfo;

        public bool MusicIsPlaying()
        {
            return false;
        }

        public void MusicPlay()
        {
            requests.Add("Play");
        }

        public void MusicPause()
        {
            requests.Add("Pause");
        }

        public void MusicStop()
        {
            requests.Add("Stop");
            songInfo = null;
        }

        public void MusicSetLoop(bool isLoop)
        {
            loop = isLoop;
        }

        public void MusicPlayBySongInfo(MusicSongInfo info)
        {
            requests.Add("PlayBySongInfo " + info.songId);
            songInfo = info;
            preparedSignal.Dispatch(false);
        }

        public bool MusicCheckAppleMusicSubscription()
        {
            subscriptionSignal.Dispatch(subscribed);
            return subscribed;
        }

        // The region of the system culture, e.g. "US"; empty when the culture names none.
        public string MusicGetTheCountryCode()
        {
            string code = string.Empty;
            string culture = CultureInfo.CurrentCulture.Name;
            if (culture.Length > 0 && !CultureInfo.CurrentCulture.IsNeutralCulture)
            {
                try
                {
                    code = new RegionInfo(culture).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                }
            }
            countryCodeSignal.Dispatch(code);
            return code;
        }
    }
}

namespace TabTale.Plugins
{
    public class MusicPickedSongSignal : Signal<MusicSongInfo>
    {
    }

    public class MusicUserDidCancelPickingSignal : Signal
    {
    }

    public class MusicReceivedMusicStatusSignal : Signal
    {
    }

    public class MusicSongPlayingFinishSignal : Signal
    {
    }

    public class MusicGetCountryCodeFinishedSignal : Signal<string>
    {
    }

    public class MusicCheckAppleMusicsubscriptionFinishedSignal : Signal<bool>
    {
    }
}
