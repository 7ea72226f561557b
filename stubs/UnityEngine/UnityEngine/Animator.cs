// Stand-in for the Unity engine (Animator): not the project's own code. It keeps the parameters the
// scripts set; the host plays the clips' animation events with SendMessage on the animator's object.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();

        public static int StringToHash(string name)
        {
            // FNV-1a: the same name gives the same id in every run.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;

        public void SetTrigger(int id) => triggers.Add(id);
        /// <summary>Whether a trigger is set and not yet consumed by a transition (the host's view).</summary>
        public bool IsTriggerSet(int id) => triggers.Contains(id);
    }
}
