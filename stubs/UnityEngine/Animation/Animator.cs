// Stand-in for UnityEngine.Animator: keeps its parameters and a current state whose time runs with the game clock, with no state machine (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarTarget
    {
        Root = 0,
        Body = 1,
        LeftFoot = 2,
        RightFoot = 3,
        LeftHand = 4,
        RightHand = 5
    }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }

        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_nameHash;
        internal int m_shortNameHash;
        internal int m_tagHash;
        internal float m_normalizedTime;
        internal float m_length;
        internal bool m_loop;

        public int nameHash
        {
            get { return m_nameHash; }
        }

        public float normalizedTime
        {
            get { return m_normalizedTime; }
        }
    }

    public class Animator : Behaviour
    {
        class Parameters
        {
            public readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();

            public Parameters Copy()
            {
                Parameters p = new Parameters();
                foreach (KeyValuePair<int, bool> kv in m_bools) { p.m_bools[kv.Key] = kv.Value; }
                foreach (KeyValuePair<int, float> kv in m_floats) { p.m_floats[kv.Key] = kv.Value; }
                foreach (KeyValuePair<int, int> kv in m_ints) { p.m_ints[kv.Key] = kv.Value; }
                return p;
            }
        }

        /// <summary>Seconds that a state lasts for its normalized time, as no clips are known.</summary>
        public const float StateLength = 1.0f;

        /// <summary>Metres a second that root motion moves the body forward at a "Speed" parameter of 1 (a run).</summary>
        public const float RootMotionSpeed = 5.0f;

        Parameters m_parameters = new Parameters();
        int m_parametersOwnerID;
        string m_stateName = "";
        float m_stateTime;
        float m_lastSync;
        float m_speed = 1.0f;
        string m_action;
        float m_actionStart;

        internal Vector3 m_lookAtPosition;
        internal float m_lookAtWeight;
        public bool isMatchingTarget { get; private set; }

        public Animator()
        {
            m_parametersOwnerID = GetInstanceID();
            m_lastSync = Time.time;
        }

        void EnsureOwnParameters()
        {
            if (m_parametersOwnerID != GetInstanceID())
            {
                m_parameters = m_parameters.Copy();
                m_parametersOwnerID = GetInstanceID();
                m_stateName = "";
                m_stateTime = 0.0f;
                m_lastSync = Time.time;
                m_action = null;
                isMatchingTarget = false;
            }
        }

        Parameters Params
        {
            get
            {
                EnsureOwnParameters();
                return m_parameters;
            }
        }

        void Sync()
        {
            EnsureOwnParameters();
            float now = Time.time;
            float dt = now - m_lastSync;
            m_lastSync = now;
            if (dt > 0.0f && enabled && gameObject != null && gameObject.activeInHierarchy)
            {
                m_stateTime += dt * m_speed;
            }
        }

        public static int StringToHash(string name)
        {
            return (int)Crc32.Compute(name);
        }

        public float speed
        {
            get { return m_speed; }
            set
            {
                Sync();
                m_speed = value;
            }
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
            string end;
            if (value && runtimeAnimatorController != null && runtimeAnimatorController.actions.TryGetValue(name, out end))
            {
                m_action = name;
                m_actionStart = Time.time;
            }
            else if (value && m_action != null && runtimeAnimatorController.actions[m_action] == name)
            {
                m_action = null;
            }
        }
        public void SetBool(int id, bool value) { Params.m_bools[id] = value; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Params.m_floats[id] = value; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // the locomotion clips' root motion: forward by the "Speed" parameter, as the frame's animation update does;
        // none while an action plays, and a disabled animator starts again from locomotion
        internal void ApplyRootMotion(float deltaTime)
        {
            EnsureOwnParameters();
            if (!enabled || (m_action != null && runtimeAnimatorController.actions[m_action] == null && Time.time - m_actionStart >= StateLength))
            {
                m_action = null;
            }
            float locomotion;
            if (enabled && m_action == null && Params.m_floats.TryGetValue(StringToHash("Speed"), out locomotion))
            {
                transform.position += transform.forward * (locomotion * RootMotionSpeed * m_speed * deltaTime);
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0.0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0.0f);
        }

        /// <summary>
        /// The layer argument is ignored, because a single current state is kept for all layers.
        /// The normalized time becomes seconds through StateLength, so 0.5 starts at 0.5 seconds.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Sync();
            m_stateName = stateName ?? "";
            m_stateTime = float.IsNegativeInfinity(normalizedTime) ? 0.0f : normalizedTime * StateLength;
        }

        /// <summary>
        /// Every state here lasts StateLength seconds, so the normalized time is simply the elapsed
        /// state time; Unity takes the length from the state's clip.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            AnimatorStateInfo info = new AnimatorStateInfo();
            string shortName = m_stateName;
            int dot = shortName.LastIndexOf('.');
            if (dot >= 0)
            {
                shortName = shortName.Substring(dot + 1);
            }
            info.m_nameHash = StringToHash(m_stateName);
            info.m_shortNameHash = StringToHash(shortName);
            info.m_tagHash = StringToHash("");
            info.m_normalizedTime = m_stateTime / StateLength;
            info.m_length = StateLength;
            info.m_loop = true;
            return info;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        /// <summary>
        /// This is always false because this stub has no transitions, whereas Unity reports true
        /// while a layer blends between states.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        /// <summary>
        /// Unlike Unity, which moves the body part toward the target between the two normalized
        /// times, this stub moves the transform at once. Each axis is lerped by its weight, and
        /// targetBodyPart and both times are ignored.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            Transform t = transform;
            if (t == null)
            {
                return;
            }
            Vector3 w = weightMask.positionXYZWeight;
            Vector3 p = t.position;
            t.position = new Vector3(
                Mathf.Lerp(p.x, matchPosition.x, w.x),
                Mathf.Lerp(p.y, matchPosition.y, w.y),
                Mathf.Lerp(p.z, matchPosition.z, w.z));
            if (weightMask.rotationWeight > 0.0f)
            {
                t.rotation = Quaternion.Slerp(t.rotation, matchRotation, weightMask.rotationWeight);
            }
            isMatchingTarget = false;
        }

        public void InterruptMatchTarget(bool completeMatch)
        {
            isMatchingTarget = false;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            m_lookAtPosition = lookAtPosition;
        }

        public void SetLookAtWeight(float weight)
        {
            m_lookAtWeight = weight;
        }
    }
}
