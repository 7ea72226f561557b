// Stand-in for the visual-novel engine (Utage title and main-game screens): not the project's own code.
using UnityEngine;

namespace Utage
{
    public class UtageUguiTitle : MonoBehaviour
    {
        /// <summary>Closes the title screen.</summary>
        public virtual void Close() => gameObject.SetActive(false);
    }

    public class UtageUguiMainGame : MonoBehaviour
    {
        /// <summary>Opens the main game and starts the scenario at label on the scene's engine.</summary>
        public virtual void OpenStartLabel(string label)
        {
            gameObject.SetActive(true);
            FindObjectOfType<AdvEngine>().JumpScenario(label);
        }
    }
}
