// Stand-in for the visual-novel engine (Utage): not the project's own code.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    /// <summary>The engine: parameters, config, the scenario player and the labels it jumps to.</summary>
    public class AdvEngine : MonoBehaviour
    {
        public AdvParamManager Param { get; } = new AdvParamManager();
        public AdvConfig Config { get; } = new AdvConfig();
        public bool IsLoading { get; set; }
        public AdvScenarioPlayer ScenarioPlayer { get; }
        public AdvDataManager DataManager { get; } = new AdvDataManager();

        /// <summary>Every label jumped to, in order.</summary>
        public List<string> JumpHistory { get; } = new List<string>();

        public AdvEngine() { ScenarioPlayer = new AdvScenarioPlayer(this); }

        public void JumpScenario(string label)
        {
            ScenarioPlayer.CurrentThread.ScenarioLabel = label;
            JumpHistory.Add(label);
        }
    }

    public class AdvConfig
    {
        public bool IsSkip { get; set; }
        public bool IsAutoBrPage { get; set; }
    }

    /// <summary>Knows which scenario labels exist.</summary>
    public class AdvDataManager
    {
        private readonly HashSet<string> labels = new HashSet<string>();
        public void AddScenarioLabel(string label) => labels.Add(label);
        public bool IsLoadEndScenarioLabel(string label) => labels.Contains(label);
    }

    public class AdvScenarioPlayer
    {
        private readonly AdvEngine engine;
        public GameObject SendMessageTarget { get; set; }
        public AdvScenarioThread CurrentThread { get; }

        internal AdvScenarioPlayer(AdvEngine engine)
        {
            this.engine = engine;
            CurrentThread = new AdvScenarioThread(engine);
        }

        /// <summary>
        /// Runs a SendMessage row as the engine does: OnDoCommand on the target, then OnWait each
        /// frame while the command stays waiting.
        /// </summary>
        public Coroutine RunSendMessage(AdvCommandSendMessage command) => engine.StartCoroutine(CoRun(command));

        private IEnumerator CoRun(AdvCommandSendMessage command)
        {
            command.IsWait = true;
            SendMessageTarget.SendMessage("OnDoCommand", command, SendMessageOptions.DontRequireReceiver);
            while (command.IsWait)
            {
                yield return null;
                SendMessageTarget.SendMessage("OnWait", command, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class AdvScenarioThread
    {
        public string ScenarioLabel { get; set; } = "";
        public AdvScenarioJumpManager JumpManager { get; }
        internal AdvScenarioThread(AdvEngine engine) { JumpManager = new AdvScenarioJumpManager(engine); }
    }

    /// <summary>Keeps the subroutines called and returns to the caller when one ends.</summary>
    public class AdvScenarioJumpManager
    {
        private readonly AdvEngine engine;
        private readonly Stack<SubRoutineInfo> subroutines = new Stack<SubRoutineInfo>();
        internal AdvScenarioJumpManager(AdvEngine engine) { this.engine = engine; }

        public int SubroutineDepth => subroutines.Count;

        public void RegistoreSubroutine(string label, SubRoutineInfo info) => subroutines.Push(info);

        public void EndSubroutine()
        {
            if (subroutines.Count == 0)
            {
                Debug.LogError("EndSubroutine: no subroutine is running");
                return;
            }
            var info = subroutines.Pop();
            engine.JumpScenario(string.IsNullOrEmpty(info.JumpLabel) ? info.CalledLabel : info.JumpLabel);
        }
    }

    public class SubRoutineInfo
    {
        public string JumpLabel { get; }
        public string CalledLabel { get; }

        public SubRoutineInfo(AdvEngine engine, string jumpLabel, string calledLabel, int commandIndex)
        {
            JumpLabel = jumpLabel;
            CalledLabel = calledLabel;
        }
    }

    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance;
        public float MasterVolume { get; set; } = 1f;
        public float SeVolume { get; set; } = 1f;
        public static SoundManager GetInstance() => instance != null ? instance : instance = FindObjectOfType<SoundManager>();
    }
}
