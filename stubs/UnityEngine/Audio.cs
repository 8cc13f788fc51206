// Stand-in for Unity's AudioSource and AudioClip: no sound, playing state kept on game time.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int samples, frequency;
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        [NonSerialized] float clipEnd = float.NegativeInfinity, oneShotEnd = float.NegativeInfinity;

        public AudioClip clip;
        public float pitch = 1f;
        public bool mute, loop;
        public AudioMixerGroup outputAudioMixerGroup;
        public float volume { get { return m_Volume; } set { m_Volume = Math.Clamp(value, 0f, 1f); } }
        [field: NonSerialized] public AudioClip lastPlayed { get; private set; } // host-side: the clip most recently started

        // A clip counts as playing for its length divided by |pitch| (a looping one until Stop), while the source is active and enabled.
        public bool isPlaying { get { return isActiveAndEnabled && (Time.time < clipEnd || Time.time < oneShotEnd); } }

        float End(float start, AudioClip c, bool looping)
        {
            float p = Math.Abs(pitch);
            return looping || p == 0f ? float.PositiveInfinity : start + c.length / p;
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clip == null || !isActiveAndEnabled) return;
            clipEnd = End(Time.time + delay, clip, loop);
            lastPlayed = clip;
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShotEnd = Math.Max(oneShotEnd, End(Time.time, clip, false));
            lastPlayed = clip;
        }
        public void Stop() { clipEnd = oneShotEnd = float.NegativeInfinity; }
    }
}
