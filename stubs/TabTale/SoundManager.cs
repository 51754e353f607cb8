// Stand-in for TabTale's SoundManager and SoundLayer (TabTale), written for this project from their callers.
// No audio output: it keeps what each layer plays, and the layers' mute and pause state.
using System.Collections.Generic;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music
    }

    public class SoundManager
    {
        // Every sound played, in order, as "layer:name".
        public readonly List<string> playedSounds = new List<string>();
        private readonly Dictionary<SoundLayer, List<string>> looping = new Dictionary<SoundLayer, List<string>>();
        private readonly HashSet<SoundLayer> muted = new HashSet<SoundLayer>();
        private readonly HashSet<SoundLayer> paused = new HashSet<SoundLayer>();

        // A cue names its clips; one of them is played. A looping one keeps playing until stopped.
        public void PlaySound(List<string> sounds, SoundLayer layer = SoundLayer.Main, bool loop = false)
        {
            if (sounds == null || sounds.Count == 0)
                return;
            string name = sounds[UnityEngine.Random.Range(0, sounds.Count)];
            playedSounds.Add(layer + ":" + name);
            if (loop && !Looping(layer).Contains(name))
                Looping(layer).Add(name);
        }

        public void StopSound(List<string> sounds, SoundLayer layer)
        {
            Looping(layer).RemoveAll(sounds.Contains);
        }

        public void StopSoundLayer(SoundLayer layer)
        {
            Looping(layer).Clear();
            paused.Remove(layer);
        }

        // The looping sounds a layer plays now (none while it is paused).
        public List<string> PlayingSounds(SoundLayer layer)
        {
            return paused.Contains(layer) ? new List<string>() : new List<string>(Looping(layer));
        }

        public bool IsLayerMuted(SoundLayer layer)
        {
            return muted.Contains(layer);
        }

        public void MuteAllLayers()
        {
            muted.Add(SoundLayer.Main);
            muted.Add(SoundLayer.Music);
        }

        // The music layer stays muted unless includeMusic.
        public void UnMuteAllLayers(bool includeMusic)
        {
            muted.Remove(SoundLayer.Main);
            if (includeMusic)
                muted.Remove(SoundLayer.Music);
        }

        public void PauseSoundLayer(SoundLayer layer)
        {
            paused.Add(layer);
        }

        public void UnPauseSoundLayer(SoundLayer layer)
        {
            paused.Remove(layer);
        }

        private List<string> Looping(SoundLayer layer)
        {
            List<string> list;
            if (!looping.TryGetValue(layer, out list))
                looping[layer] = list = new List<string>();
            return list;
        }
    }
}
