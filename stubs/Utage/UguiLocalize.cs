// Stand-in for the visual-novel engine (Utage UguiLocalize): not the project's own code.
// Shows the text of its Key in the Text on its object, from the strings the host registers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utage
{
    public class UguiLocalize : MonoBehaviour
    {
        /// <summary>The localized strings by key (the engine's language data; the host fills it).</summary>
        public static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

        [SerializeField] string key = "";
        public string Key { get { return key; } set { key = value; } }

        void OnEnable() => OnLocalize();

        public virtual void OnLocalize()
        {
            var text = GetComponent<Text>();
            if (text == null || string.IsNullOrEmpty(key)) return;
            if (Strings.TryGetValue(key, out var s)) text.text = s;
            else Debug.LogWarning("UguiLocalize: key '" + key + "' is not found");
        }
    }
}
