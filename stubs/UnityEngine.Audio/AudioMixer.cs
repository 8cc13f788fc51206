// Stand-in for Unity's audio mixers (UnityEngine.Audio): exposed float parameters, no sound.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public void ExposeParameter(string name, float value = 0f) { exposed[name] = value; } // host-side: the mixer asset's exposed parameters

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; } // host-side
    }
}
