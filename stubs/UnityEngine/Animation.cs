// Stand-in for the engine's legacy animation: clips with a length, a wrap mode and localPosition
// curves, a state per clip whose time advances by its speed each frame, and the play calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

    internal struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Straight lines between the keys, held beyond the first and the last.
    public sealed class AnimationCurve
    {
        readonly Keyframe[] keys;

        AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        internal float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span <= 0 ? 1 : (time - keys[i - 1].time) / span;
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
                }
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        internal readonly List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> curves =
            new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();

        // Only localPosition.x, .y and .z of a Transform are animated here.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Any other property throws here, unlike Unity, where SetCurve takes any animatable
            // property of the given component type; so a clip sampled here only ever moves local
            // positions.
            if (type != typeof(Transform) || !propertyName.StartsWith("localPosition."))
                throw new ArgumentException("Only localPosition curves of a Transform are supported: " + propertyName);
            curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(relativePath,
                new KeyValuePair<string, AnimationCurve>(propertyName, curve)));
        }
    }

    public sealed class AnimationState
    {
        public readonly string name;
        public readonly AnimationClip clip;
        public bool enabled;
        public float time;
        public float speed = 1;
        public WrapMode wrapMode;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            wrapMode = clip.wrapMode;
        }

        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0; }
            set { time = value * length; }
        }

        public float normalizedSpeed
        {
            get { return length > 0 ? speed / length : 0; }
            set { speed = value * length; }
        }

        public static implicit operator bool(AnimationState state) { return state != null; }
    }

    public sealed class Animation : Behaviour, IEnumerable, ICopied
    {
        public AnimationClip clip;
        [NonSerialized] readonly List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] readonly Queue<string> queued = new Queue<string>();

        public void AddClip(AnimationClip newClip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(newName, newClip));
        }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public AnimationClip GetClip(string name)
        {
            var state = this[name];
            return state == null ? null : state.clip;
        }

        public bool isPlaying { get { return states.Any(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && state.enabled;
        }

        public bool Play()
        {
            var state = clip == null ? null : states.FirstOrDefault(s => s.clip == clip);
            return state != null && Play(state.name);
        }

        // Plays from the state's current time and stops the others.
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
                return false;
            foreach (var other in states)
                if (other != state && other.enabled)
                {
                    other.enabled = false;
                    other.time = 0;
                }
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// The switch is instant here, unlike Unity, which fades the named state in and the other
        /// states out over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        /// <summary>
        /// The named state itself is returned, and no fade happens. Unity instead queues a clone of
        /// the state and returns that clone. Here the queued name waits until no state is enabled
        /// and is played at the end of a later Advance.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation)
        {
            if (isPlaying)
                queued.Enqueue(animation);
            else
                Play(animation);
            return this[animation];
        }

        /// <summary>
        /// The state is enabled at full effect at once, unlike Unity, where Blend moves its weight
        /// toward 1 over 0.3 seconds by default; both leave the other states playing.
        /// </summary>
        public AnimationState Blend(string animation)
        {
            var state = this[animation];
            if (state != null)
                state.enabled = true;
            return state;
        }

        public void Rewind(string animation)
        {
            var state = this[animation];
            if (state != null)
                state.time = 0;
        }

        public void Stop()
        {
            queued.Clear();
            foreach (var state in states)
            {
                state.enabled = false;
                state.time = 0;
            }
        }

        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

        internal void Advance(float dt)
        {
            foreach (var state in states.Where(s => s.enabled).ToList())
            {
                state.time += dt * state.speed;
                float length = state.length;
                if (state.wrapMode == WrapMode.Loop)
                {
                    if (length > 0)
                        state.time = ((state.time % length) + length) % length;
                }
                else if (state.wrapMode == WrapMode.ClampForever)
                    state.time = Mathf.Clamp(state.time, 0, length);
                else if (state.time > length || state.time < 0)
                {
                    Sample(state, Mathf.Clamp(state.time, 0, length));
                    state.enabled = false;
                    state.time = 0;
                    continue;
                }
                Sample(state, state.time);
            }
            if (queued.Count > 0 && !isPlaying)
                Play(queued.Dequeue());
        }

        void Sample(AnimationState state, float time)
        {
            foreach (var curve in state.clip.curves)
            {
                var target = transform;
                foreach (var part in curve.Key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    target = target == null ? null : target.FindChild(part);
                if (target == null)
                    continue;
                Vector3 p = target.localPosition;
                p["xyz".IndexOf(curve.Value.Key[curve.Value.Key.Length - 1])] = curve.Value.Value.Evaluate(time);
                target.localPosition = p;
            }
        }

        void ICopied.CopiedFrom(object source, Dictionary<Object, Object> map)
        {
            foreach (var s in ((Animation)source).states)
                states.Add(new AnimationState(s.name, s.clip) { enabled = s.enabled, time = s.time, speed = s.speed, wrapMode = s.wrapMode });
        }
    }
}
