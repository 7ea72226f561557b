// Stand-in for the visual-novel engine (Utage CustomProjectSetting): not the project's own code.
// The engine takes its project setting from the BootCustomProjectSetting in the scene.
using UnityEngine;

namespace Utage
{
    public class CustomProjectSetting : ScriptableObject
    {
        /// <summary>The setting in use: the one the scene's BootCustomProjectSetting holds.</summary>
        public static CustomProjectSetting Instance
        {
            get
            {
                var boot = FindObjectOfType<BootCustomProjectSetting>();
                return boot != null ? boot.CustomProjectSetting : null;
            }
        }
    }
}
