// Stand-in for the visual-novel engine (Utage CustomProjectSetting): not the project's own code.
// The engine takes its project setting from the BootCustomProjectSetting in the scene.
using UnityEngine;

namespace Utage
{
    public class CustomProjectSetting : ScriptableObject
    {
        static CustomProjectSetting instance;

        /// <summary>The setting in use: the one set, else the one the scene's BootCustomProjectSetting holds.</summary>
        public static CustomProjectSetting Instance
        {
            get
            {
                if (instance == null)
                {
                    var boot = FindObjectOfType<BootCustomProjectSetting>();
                    if (boot != null) instance = boot.CustomProjectSetting;
                }
                return instance;
            }
            set { instance = value; }
        }
    }
}
