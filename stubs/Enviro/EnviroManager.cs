// Stand-in for the Enviro sky asset: a day clock that advances with game time, raises OnHourPassed each new hour and
// tells night from the hour, plus the lists of its audio clips.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Enviro
{
    [Serializable]
    public class EnviroAudioClip
    {
        public AudioMixerGroup audioMixerGroup;
    }

    [Serializable]
    public class EnviroAudioSettings
    {
        public List<EnviroAudioClip> ambientClips = new List<EnviroAudioClip>();
        public List<EnviroAudioClip> weatherClips = new List<EnviroAudioClip>();
        public List<EnviroAudioClip> thunderClips = new List<EnviroAudioClip>();
    }

    [Serializable]
    public class EnviroAudioModule
    {
        public EnviroAudioSettings Settings = new EnviroAudioSettings();
    }

    [Serializable]
    public class EnviroTimeModule
    {
        public float secondsPerHour = 60f; // day length: one game hour passes in this many seconds of game time
        public float timeOfDay = 12f;      // hours since midnight, 0 to 24

        public int hours
        {
            get => (int)timeOfDay;
            set => timeOfDay = ((value % 24) + 24) % 24; // host-side: set the hour
        }

        internal void Advance(float seconds) => timeOfDay = (timeOfDay + seconds / secondsPerHour) % 24f;
    }

    public class EnviroManager : MonoBehaviour
    {
        public static EnviroManager instance;
        static EnviroManager() { EngineHost.Resetting += () => instance = null; }

        public EnviroTimeModule Time = new EnviroTimeModule();
        public EnviroAudioModule Audio = new EnviroAudioModule();
        public event Action OnHourPassed;
        int lastHour;

        public bool isNight => Time.hours < 6 || Time.hours >= 18;

        void Awake()
        {
            instance = this;
            lastHour = Time.hours;
        }

        void Update()
        {
            Time.Advance(UnityEngine.Time.deltaTime);
            if (Time.hours == lastHour) return;
            lastHour = Time.hours;
            OnHourPassed?.Invoke();
        }
    }
}
