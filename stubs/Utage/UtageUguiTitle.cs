// Stand-in for the visual-novel engine (Utage title and main-game screens): not the project's own code.
using UnityEngine;

namespace Utage
{
    public class UtageUguiTitle : MonoBehaviour
    {
        public virtual void Close() => gameObject.SetActive(false);
    }

    public class UtageUguiMainGame : MonoBehaviour
    {
        public AdvEngine Engine;

        /// <summary>Opens the main game and starts the scenario at label.</summary>
        public virtual void OpenStartLabel(string label)
        {
            gameObject.SetActive(true);
            if (Engine == null) Engine = FindObjectOfType<AdvEngine>();
            Engine.JumpScenario(label);
        }
    }
}
