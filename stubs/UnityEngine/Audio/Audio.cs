// Stand-in for Unity's AudioClip, AudioSource (UnityEngine), AudioMixer and AudioMixerGroup
// (UnityEngine.Audio), written for this project: no sound; a source's time runs with the loop's
// unscaled time while it plays, and it stops at the end of a clip that does not loop.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    // A blank clip is 1 s of silence.
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip() { name = ""; length = 1f; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public float spread;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing, paused, wasActive;
        [NonSerialized] float t, last;

        // Brings time up to now; it runs while playing and not paused.
        void Sample()
        {
            float now = Time.unscaledTime;
            if (playing && !paused && clip != null)
            {
                t += (now - last) * pitch;
                if (t >= clip.length)
                {
                    if (loop) t %= clip.length;
                    else { playing = false; t = 0f; }
                }
            }
            last = now;
        }
        // Disabling stops it; enabling plays it when playOnAwake.
        internal override void ActiveChanged()
        {
            bool on = isActiveAndEnabled;
            if (on == wasActive) return;
            wasActive = on;
            if (!on) Stop();
            else if (playOnAwake) Play();
        }

        public bool isPlaying { get { Sample(); return playing && !paused; } }
        public float time
        {
            get { Sample(); return t; }
            set { Sample(); t = Mathf.Max(0f, value); }
        }

        // Like Unity, Play without a clip or on a disabled source does nothing.
        public void Play()
        {
            Sample();
            if (clip == null || !isActiveAndEnabled) return;
            if (!paused) t = 0f;
            playing = true;
            paused = false;
        }
        public void Stop() { Sample(); playing = paused = false; t = 0f; }
        public void Pause() { Sample(); if (playing) paused = true; }
        public void UnPause() { Sample(); paused = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    // A blank mixer has a Master group, and makes under it any group asked for by name.
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        public AudioMixer() { Group("Master"); }
        AudioMixerGroup Group(string path)
        {
            AudioMixerGroup g = new AudioMixerGroup { name = path };
            groups.Add(g);
            return g;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> found = groups.FindAll(g => g.name.EndsWith(subPath, StringComparison.OrdinalIgnoreCase));
            if (found.Count == 0) found.Add(Group("Master/" + subPath));
            return found.ToArray();
        }
    }
}
