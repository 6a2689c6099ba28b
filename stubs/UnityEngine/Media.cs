// Stand-in for UnityEngine's audio and animation (AudioSource, Animator, Animation): nothing sounds or moves; they keep
// what is set on them (clip, volume, playing state; the state asked to play, triggers, speed).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Stays true until Stop, whereas Unity clears it when a non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        /// <summary>
        /// Delay ignored; plays at once, unlike Unity.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void Stop() => isPlaying = false;
        /// <summary>
        /// No-op here; Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name || state != null && state.EndsWith("." + name);
    }

    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        public float speed { get; set; } = 1;
        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer) => state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public sealed class AnimationState
    {
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public float weight { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public bool isPlaying { get; private set; }
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public bool Play() => isPlaying = true;
        public bool Play(string animation) { var s = this[animation]; return isPlaying = true; }
        public void Blend(string animation, float targetWeight, float fadeLength) => this[animation].weight = targetWeight;
        public void Stop() => isPlaying = false;
    }
}
