// Stand-in for UnityEngine.Animation: keeps its clips and play states, whose time runs with the game clock, and moves nothing (Unity engine replacement for running the game outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();
        List<AnimationState> m_queue = new List<AnimationState>();
        int m_statesOwnerID;
        AnimationClip m_clip;
        float m_lastSync;
        bool m_autoPlayPending = true;
        internal WrapMode m_wrapMode = WrapMode.Default;

        public bool playAutomatically { get; set; } = true;

        public Animation()
        {
            m_statesOwnerID = GetInstanceID();
            m_lastSync = Time.time;
        }

        void EnsureOwnStates()
        {
            if (m_statesOwnerID == GetInstanceID())
            {
                return;
            }
            List<AnimationState> states = new List<AnimationState>();
            foreach (AnimationState s in m_states)
            {
                states.Add(s.CopyFor(this));
            }
            m_states = states;
            m_queue = new List<AnimationState>();
            m_statesOwnerID = GetInstanceID();
            m_autoPlayPending = true;
            m_lastSync = Time.time;
        }

        /// <summary>
        /// Unity advances states every frame, but here they catch up to Time.time only when a
        /// member calls Sync. The automatic clip starts on the first Sync while active, and that
        /// call advances no time.
        /// </summary>
        internal void Sync()
        {
            EnsureOwnStates();
            float now = Time.time;
            float dt = now - m_lastSync;
            m_lastSync = now;
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (m_autoPlayPending)
            {
                m_autoPlayPending = false;
                if (playAutomatically && m_clip != null)
                {
                    StartState(StateFor(m_clip), PlayMode.StopSameLayer);
                }
                return;
            }
            if (dt <= 0.0f)
            {
                return;
            }
            foreach (AnimationState s in m_states)
            {
                if (s.m_enabled)
                {
                    s.Advance(dt);
                }
            }
            RunQueue();
        }

        void RunQueue()
        {
            while (m_queue.Count > 0)
            {
                foreach (AnimationState s in m_states)
                {
                    if (s.m_enabled)
                    {
                        return;
                    }
                }
                AnimationState next = m_queue[0];
                m_queue.RemoveAt(0);
                next.m_time = 0.0f;
                next.m_weight = 1.0f;
                next.m_enabled = true;
            }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in m_states)
            {
                if (s.m_name == name)
                {
                    return s;
                }
            }
            return null;
        }

        AnimationState StateFor(AnimationClip clip)
        {
            foreach (AnimationState s in m_states)
            {
                if (s.m_clip == clip && s.m_name == clip.name)
                {
                    return s;
                }
            }
            AddClip(clip, clip.name);
            return Find(clip.name);
        }

        void StartState(AnimationState state, PlayMode mode)
        {
            foreach (AnimationState s in m_states)
            {
                if (s != state && (mode == PlayMode.StopAll || s.m_layer == state.m_layer))
                {
                    s.m_enabled = false;
                    s.m_time = 0.0f;
                }
            }
            state.m_enabled = true;
            state.m_weight = 1.0f;
        }

        public AnimationClip clip
        {
            get { return m_clip; }
            set
            {
                m_clip = value;
                if (value != null)
                {
                    EnsureOwnStates();
                    StateFor(value);
                }
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                Sync();
                return Find(name);
            }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                if (m_queue.Count > 0)
                {
                    return true;
                }
                foreach (AnimationState s in m_states)
                {
                    if (s.m_enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            Sync();
            AnimationState state = Find(name);
            return (state != null && state.m_enabled) || m_queue.Exists(s => s.m_name == name);
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                return;
            }
            EnsureOwnStates();
            AnimationState existing = Find(newName);
            if (existing != null)
            {
                existing.m_clip = clip;
                return;
            }
            m_states.Add(new AnimationState(this, clip, newName));
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            Sync();
            if (m_clip == null)
            {
                return false;
            }
            StartState(StateFor(m_clip), mode);
            return true;
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            Sync();
            AnimationState state = Find(animation);
            if (state == null)
            {
                return false;
            }
            StartState(state, mode);
            return true;
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            Sync();
            AnimationState state = Find(animation);
            if (state != null)
            {
                // The fadeLength argument is ignored: the state is enabled and its weight set at
                // once, where Unity fades the weight to targetWeight over fadeLength seconds.
                state.m_enabled = true;
                state.m_weight = targetWeight;
            }
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            return PlayQueued(animation, queue, PlayMode.StopSameLayer);
        }

        /// <summary>
        /// The mode argument is ignored, and the named state itself is queued and returned. Unity
        /// makes and returns a duplicate state for each queued play, and PlayNow here leaves the
        /// other states running.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            Sync();
            AnimationState state = Find(animation);
            if (state == null)
            {
                return null;
            }
            if (queue == QueueMode.PlayNow)
            {
                state.m_time = 0.0f;
                state.m_weight = 1.0f;
                state.m_enabled = true;
            }
            else
            {
                m_queue.Add(state);
                RunQueue();
            }
            return state;
        }

        public void Stop()
        {
            Sync();
            foreach (AnimationState s in m_states)
            {
                s.m_enabled = false;
                s.m_time = 0.0f;
            }
            m_queue.Clear();
        }

        public void Rewind()
        {
            Sync();
            foreach (AnimationState s in m_states)
            {
                s.m_time = 0.0f;
            }
        }

        public void Sample()
        {
            Sync();
        }

        public IEnumerator GetEnumerator()
        {
            Sync();
            return m_states.ToArray().GetEnumerator();
        }
    }
}
