/*
 * Looks up the AdvEngine each frame and, on a right mouse click, jumps to the "BackHome" scenario.
 */
using UnityEngine;
using Utage;

public class SVR_Buttons_Menu : MonoBehaviour
{
    private AdvEngine engine;

    void Start()
    {
    }

    private void Update()
    {
        engine = FindObjectOfType<AdvEngine>();

        if (InputUtil.IsMouseRightButtonDown())
            engine.JumpScenario("BackHome");
    }

}
