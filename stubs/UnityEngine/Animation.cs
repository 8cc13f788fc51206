// Stand-in for Unity's Animator and ParticleSystem: parameters and play state kept, nothing animated or emitted.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [field: System.NonSerialized] public List<string> triggersSet { get; } = new List<string>(); // host-side: every SetTrigger, in order

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// A trigger stays true here, because no state machine consumes it; Unity resets a trigger
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; triggersSet.Add(name); }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        /// <summary>
        /// Does nothing here; Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1) { }
    }

    public enum ParticleSystemStopAction { None = 0, Destroy = 2 }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        [System.NonSerialized] float startedAt;
        [System.NonSerialized] bool playing;

        public Color startColor = Color.white;
        public MainModule main { get { return new MainModule(this); } }
        // Plays for its duration unless looping; an inactive object emits nothing.
        public bool isPlaying { get { return playing && gameObject.activeInHierarchy && (m_Looping || Time.time < startedAt + m_Duration); } }

        public void Play(bool withChildren = true) { ForEach(withChildren, p => p.Begin()); }
        public void Stop(bool withChildren = true) { ForEach(withChildren, p => p.End()); }

        void ForEach(bool withChildren, System.Action<ParticleSystem> act)
        {
            act(this);
            if (withChildren)
                foreach (var p in GetComponentsInChildren<ParticleSystem>(true))
                    if (p != this) act(p);
        }
        void Begin()
        {
            playing = true;
            startedAt = Time.time;
            if (!m_Looping && m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject, m_Duration);
        }
        void End()
        {
            if (playing && m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
            playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemStopAction stopAction { get { return ps.m_StopAction; } set { ps.m_StopAction = value; } }
        }
    }
}
