// Stand-in for Unity's Animator, RuntimeAnimatorController and AnimatorStateInfo (engine; not rebuilt here): parameters and a short history, no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animator controller asset; here it only carries the length of its clips.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>Seconds a state of this controller lasts (GetCurrentAnimatorStateInfo(0).length).</summary>
        public float length = 1f;

        /// <summary>Host-made controller asset.</summary>
        public static RuntimeAnimatorController Create(string name, float clipLength)
        {
            return new RuntimeAnimatorController { name = name, length = clipLength };
        }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>How many recent parameter changes `history` keeps.</summary>
        public const int HistoryLength = 8;

        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly List<string> recent = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        /// <summary>For the host: recent changes, oldest first, e.g. "trigger appear", "int attack=2".</summary>
        public IReadOnlyList<string> history
        {
            get { return recent; }
        }

        public void SetTrigger(string name)
        {
            Remember("trigger " + name);
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
            Remember("int " + name + "=" + value);
        }

        public int GetInteger(string name)
        {
            int value;
            return integers.TryGetValue(name, out value) ? value : 0;
        }

        /// <summary>Every state lasts the controller's clip length; 1 s without a controller.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = m_Controller != null ? m_Controller.length : 1f };
        }

        void Remember(string entry)
        {
            recent.Add(entry);
            if (recent.Count > HistoryLength)
            {
                recent.RemoveAt(0);
            }
        }

        /// <summary>As Unity (keepAnimatorStateOnDisable false): parameters return to their defaults.</summary>
        void OnDisable()
        {
            integers.Clear();
        }
    }
}
