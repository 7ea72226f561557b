/*
 * Routes each SendMessage row of the scenario to a static handler chosen by the row's command
 * name, and then tells the engine whether that row keeps the scenario waiting. The engine calls
 * OnDoCommand on this object as its SendMessageTarget, then OnWait, and the scenario holds while
 * IsWait stays true. CheckScenarioCommands sees every row first and can claim it, so no other
 * handler runs for that row.
 */
using TS.ReadHistory;
using UnityEngine;
using Utage;

/// <summary>
/// SendMessage コマンドの振り分け。エンジンの SendMessageTarget に置く。
/// Arg1 (command.Name) で各 *Commands に渡す。
/// </summary>
public class AdvCommandManager : MonoBehaviour
{
    [SerializeField] private AdvEngine engine;

    private void Awake()
    {
        // A reference left empty in the scene falls back to the first AdvEngine in it; if there is
        // none, engine stays null and is handed to every handler as it is.
        if (engine == null) engine = FindObjectOfType<AdvEngine>();
    }

    private void OnDoCommand(AdvCommandSendMessage command)
    {
        // CheckScenario は自分の行だけを処理する
        if (CheckScenarioCommands.Handle(engine, command)) return;

        // Names match as exact, case-sensitive strings, and several names can share one handler.
        switch (command.Name)
        {
            case "Jump": JumpCommands.Handle(engine, command); break;
            case "SubCall":
            case "EndSub": SubroutineCommands.Handle(engine, command); break;
            case "IncItemCount": ItemCountCommands.Handle(engine, command); break;
            case "Talk": TalkCommands.Handle(engine, command); break;
            case "ActiveCharMirror": ActiveCharMirrorCommands.Handle(engine, command); break;
            case "AddAllCharacter": AddAllCharacterCommands.Handle(engine, command); break;
            case "SetCount": SetCountCommands.Handle(engine, command); break;
            case "RandomAttack": RandomAttackCommands.Handle(engine, command); break;
            case "NoHumanAttack": NoHumanAttackCommands.Handle(engine, command); break;
            case "NoHumanFullClear": NoHumanFullClearCommands.Handle(engine, command); break;
            case "ExitOrder": ExitOrderCommands.Handle(engine, command); break;
            case "CharacterNewDay": CharacterNewDayCommands.Handle(engine, command); break;
            case "SetVisitId": VisitorIdCommands.Handle(engine, command); break;
            case "VisitorSetup": VisitorSetupCommands.Handle(engine, command); break;
            case "MovieStart":
            case "MovieStop":
            case "MoviePause":
            case "MovieResume":
            case "MovieSpeed":
            case "MovieVolume": MovieCommands.Handle(engine, command); break;
            // An unknown name only logs a warning. The row changes nothing, and Wait also answers
            // false for it, so the scenario moves on.
            default:
                Debug.LogWarning($"[AdvCommandManager] 未登録のコマンド: {command.Name}");
                break;
        }
    }

    private void OnWait(AdvCommandSendMessage command)
    {
        // A null answer from a handler counts as not waiting.
        command.IsWait = Wait(command) ?? false;
    }

    private bool? Wait(AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "Jump": return JumpCommands.Wait(engine, command);
            case "SubCall":
            case "EndSub": return SubroutineCommands.Wait(engine, command);
            case "IncItemCount": return ItemCountCommands.Wait(engine, command);
            case "Talk": return TalkCommands.Wait(engine, command);
            case "ActiveCharMirror": return ActiveCharMirrorCommands.Wait(engine, command);
            case "AddAllCharacter": return AddAllCharacterCommands.Wait(engine, command);
            case "MovieStart":
            case "MovieStop":
            case "MoviePause":
            case "MovieResume":
            case "MovieSpeed":
            case "MovieVolume": return MovieCommands.Wait(engine, command);
            // Names without a Wait entry never hold the scenario, including ones handled above
            // such as SetCount or ExitOrder.
            default: return false;
        }
    }
}
