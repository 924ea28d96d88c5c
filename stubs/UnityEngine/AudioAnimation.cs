// Stand-in of the Unity engine: audio and animation; they keep the values set on them and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute;
        public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy; } }
        public void Play() { playing = clip != null; }
        /// <summary>
        /// The delay is ignored and playback counts as started at once, and no sound is ever made.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public bool IsName(string name) { return hash != 0 && (Animator.StringToHash(name) == hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == hash); }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, int> states = new Dictionary<int, int>();
        public float speed = 1f;

        public static int StringToHash(string name)
        {
            unchecked { uint h = 2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return (int)h; }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        /// <summary>
        /// Records the state at once and ignores normalizedTime; no transition or parameter ever
        /// changes the state here, unlike Unity's state machine.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime = 0f) { states[layer < 0 ? 0 : layer] = stateNameHash; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { hash = states.TryGetValue(layerIndex, out int h) ? h : 0 };
        }
        public void Rebind() { parameters.Clear(); states.Clear(); }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
