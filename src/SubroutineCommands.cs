/*
 * Handles the SendMessage commands SubCall and EndSub as engine subroutine calls. SubCall builds a
 * label of the form Sub_a_b from its integer arguments and confirms that the label exists. It then
 * uses reflection to reach the scenario player's current thread and that thread's JumpManager,
 * registers a subroutine info built from the current scenario label, and jumps to the label.
 * EndSub reaches the same JumpManager and calls its EndSubroutine. Every member lookup tries
 * several candidate names and swallows exceptions, so SubCall failures are logged and abort
 * instead of throwing. Wait returns false, so neither command makes the scenario wait.
 */
using System;
using System.Reflection;
using UnityEngine;
using Utage;

public static class SubroutineCommands
{
    /// <summary>
    /// Dispatches on command.Name; any other name falls through and does nothing.
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "SubCall":
                DoSubCall(engine, command);
                break;
            case "EndSub":
                DoEndSub(engine);
                break;
        }
    }

    /// <summary>
    /// Always false: neither SubCall nor EndSub holds the scenario.
    /// </summary>
    public static bool Wait(AdvEngine engine, AdvCommandSendMessage command) => false;

    private static void DoSubCall(AdvEngine engine, AdvCommandSendMessage command)
    {
        // Arg2 is required; Arg3 to Arg6 are optional suffix parts.
        if (string.IsNullOrEmpty(command.Arg2))
        {
            Debug.LogError("[SubCall] 引数不足。例: SendMessage, SubCall, 0, 9  → Sub_0_9");
            return;
        }

        var label = "Sub";
        // Empty tokens are skipped, so gaps add no extra underscore: Arg2 "1", Arg3 empty, Arg4
        // "2" gives "Sub_1_2"; a parameter token resolving to 9 after "0" gives "Sub_0_9".
        var tokens = new[] { command.Arg2, command.Arg3, command.Arg4, command.Arg5, command.Arg6 };
        for (int i = 0; i < tokens.Length; i++)
        {
            var t = tokens[i];
            if (string.IsNullOrEmpty(t)) continue;

            // The first token that resolves neither as a literal nor as an int parameter aborts
            // the whole call before anything is registered.
            if (!TryResolveInt(engine, t, out var v))
            {
                Debug.LogError($"[SubCall] 引数{i+2} '{t}' を Int として解決できませんでした");
                return;
            }
            label += "_" + v;
        }
        Debug.Log($"[SubCall] Call to {label}");

        // LabelExists answers true when it cannot check, so only a definite negative stops here.
        if (!LabelExists(engine, label))
        {
            Debug.LogError($"[SubCall] ラベル '{label}' が見つかりません。*{label} を用意し、必要ならロード対象に含めてください。");
            return;
        }

        var player = engine?.ScenarioPlayer;
        if (player == null)
        {
            Debug.LogError("[SubCall] ScenarioPlayer が null です。");
            return;
        }

        // The first of these member names that yields a non-null value is used as the current
        // thread.
        var curThread = GetAny(player, "CurrentThread", "CurrentTread", "MainThread");
        if (curThread == null)
        {
            Debug.LogError("[SubCall] 現在スレッドが取得できません。SubCall を中止します。");
            return;
        }

        var jm = GetAny(curThread, "JumpManager");
        if (jm == null)
        {
            Debug.LogError("[SubCall] JumpManager が取得できません。SubCall を中止します。");
            return;
        }

        // The current scenario label is what the subroutine info is built from; without it nothing
        // is registered or jumped.
        var scenarioLabel = GetScenarioLabelRobust(curThread);
        if (string.IsNullOrEmpty(scenarioLabel))
        {
            Debug.LogError("[SubCall] 現在のシナリオラベルが取得できませんでした。SubCall を中止します。" +
                           "\n対処: 直前に 'PauseScenario' を1行置くなど、ページ終端で呼んでください。");
            return;
        }

        int subIndex = 0;
        var infoObj = CreateSubRoutineInfo(engine, "", scenarioLabel, subIndex);
        if (infoObj == null)
        {
            Debug.LogError("[SubCall] SubRoutineInfo の生成に失敗。SubCall を中止します。");
            return;
        }

        // Both method spellings are tried, with explicit parameter types (string, runtime type of
        // the info) so only that exact overload matches; if registration fails, no jump happens.
        if (!Invoke(jm, new[] { "RegistoreSubroutine", "RegisterSubroutine" },
                args: new object[] { label, infoObj }, types: new[] { typeof(string), infoObj.GetType() }))
        {
            Debug.LogError("[SubCall] JumpManager.RegistoreSubroutine の呼び出しに失敗。SubCall を中止します。");
            return;
        }

        // The jump comes only after successful registration, so the subroutine info is already on
        // the JumpManager when the label starts.
        engine.JumpScenario(label);
    }

    /// <summary>
    /// Unlike SubCall, a missing player, thread or JumpManager returns silently; only a failed
    /// EndSubroutine invoke is logged.
    /// </summary>
    private static void DoEndSub(AdvEngine engine)
    {
        var player = engine?.ScenarioPlayer;
        if (player == null) return;

        var curThread = GetAny(player, "CurrentThread", "CurrentTread", "MainThread");
        if (curThread == null) return;

        var jm = GetAny(curThread, "JumpManager");
        if (jm == null) return;

        // No args and no types, so only a parameterless EndSubroutine matches.
        if (!Invoke(jm, new[] { "EndSubroutine" }))
            Debug.LogWarning("[SubCall] EndSubroutine の呼び出しに失敗しました。");
    }

    // ---- helpers ----
    private static bool TryResolveInt(AdvEngine engine, string token, out int value)
    {
        // A literal integer wins; otherwise the token is treated as a parameter name, and any
        // exception from that lookup yields false with value 0.
        if (int.TryParse(token, out value)) return true;
        try { value = engine.Param.GetParameterInt(token); return true; }
        catch { value = 0; return false; }
    }

    /// <summary>
    /// Prefers IsLoadEndScenarioLabel(string), then a non-null FindScenarioData(string); if neither
    /// method exists or either throws, it returns true so the label is assumed present.
    /// </summary>
    private static bool LabelExists(AdvEngine engine, string label)
    {
        try
        {
            var mgr = engine.DataManager;
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var miLoad = mgr.GetType().GetMethod("IsLoadEndScenarioLabel", F, null, new[] { typeof(string) }, null);
            if (miLoad != null) return (bool)miLoad.Invoke(mgr, new object[] { label });
            var miFind = mgr.GetType().GetMethod("FindScenarioData", F, null, new[] { typeof(string) }, null);
            if (miFind != null) return miFind.Invoke(mgr, new object[] { label }) != null;
        }
        catch { /* 取得不可ならフォールバックで通す */ }
        return true;
    }

    /// <summary>指定候補名からプロパティ（なければフィールド）でオブジェクトを取る</summary>
    private static object GetAny(object host, params string[] names)
    {
        // For each name, the property is checked before the field; getter exceptions and null
        // values fall through to the next candidate, so the first non-null value wins.
        if (host == null) return null;
        var t = host.GetType();
        foreach (var n in names)
        {
            var p = t.GetProperty(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (p != null) { try { var v = p.GetValue(host); if (v != null) return v; } catch { } }
            var f = t.GetField(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) { try { var v = f.GetValue(host); if (v != null) return v; } catch { } }
        }
        return null;
    }

    /// <summary>スレッド直下/子オブジェクト（Page, LabelData）まで探索して ScenarioLabel を取る</summary>
    private static string GetScenarioLabelRobust(object curThread)
    {
        // 1) CurrentThread.ScenarioLabel
        if (TryGetStringProp(curThread, "ScenarioLabel", out var label)) return label;

        // 2) よくある中間オブジェクト経由
        string[] medNames = { "ScenarioLabelData", "CurrentLabelData", "CurrentScenarioLabelData", "LabelData" };
        // Each intermediate object is asked for its own ScenarioLabel; the first non-empty one is
        // returned.
        foreach (var n in medNames)
        {
            var obj = GetAny(curThread, n);
            if (obj != null && TryGetStringProp(obj, "ScenarioLabel", out label)) return label;
        }

        // 3) ページ経由
        string[] pageNames = { "Page", "CurrentPage", "PageData", "CurrentPageData" };
        // Page-like members are checked directly and then through the same intermediate names, in
        // order; the first non-empty label found ends the search.
        foreach (var p in pageNames)
        {
            var page = GetAny(curThread, p);
            if (page == null) continue;

            if (TryGetStringProp(page, "ScenarioLabel", out label)) return label;

            foreach (var n in medNames)
            {
                var obj = GetAny(page, n);
                if (obj != null && TryGetStringProp(obj, "ScenarioLabel", out label)) return label;
            }
        }

        // Null when no path yields a non-empty label, which makes SubCall abort.
        return null;
    }

    /// <summary>
    /// Property then field; a non-string value becomes null through the as-cast and an empty string
    /// is rejected, so both count as not found.
    /// </summary>
    private static bool TryGetStringProp(object host, string name, out string val)
    {
        val = null;
        if (host == null) return false;
        var t = host.GetType();
        var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (p != null) { try { val = p.GetValue(host) as string; if (!string.IsNullOrEmpty(val)) return true; } catch { } }
        var f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (f != null) { try { val = f.GetValue(host) as string; if (!string.IsNullOrEmpty(val)) return true; } catch { } }
        return false;
    }

    /// <summary>ctor: SubRoutineInfo(AdvEngine, string returnLabel, string scenarioLabel, int subIndex)</summary>
    private static object CreateSubRoutineInfo(AdvEngine engine, string returnLabel, string scenarioLabel, int subIndex)
    {
        // The assembly-qualified name is tried first; the plain name is a second attempt through
        // Type.GetType's default lookup.
        var type = Type.GetType("Utage.SubRoutineInfo, Assembly-CSharp") ?? Type.GetType("Utage.SubRoutineInfo");
        if (type == null) return null;

        // The constructor must take exactly (AdvEngine, string, string, int); a missing match or a
        // throwing constructor gives null, which aborts SubCall.
        var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
            new[] { typeof(AdvEngine), typeof(string), typeof(string), typeof(int) }, null);
        if (ctor == null) return null;

        // Null labels are coerced to empty strings before construction.
        try { return ctor.Invoke(new object[] { engine, returnLabel ?? "", scenarioLabel ?? "", subIndex }); }
        catch { return null; }
    }

    /// <summary>
    /// 任意の公開/非公開メソッドを呼ぶ（最初に見つかったものを返す=静的メソッドには非対応）
    /// </summary>
    private static bool Invoke(object target, string[] names, object[] args = null, Type[] types = null)
    {
        // Callers only pass a JumpManager already checked non-null.
        var t = target.GetType();
        foreach (var n in names)
        {
            // Null types means the lookup is for a parameterless method; a method that throws is
            // logged with its exception message and the next name is tried, and true is returned
            // only after one call completes.
            var m = t.GetMethod(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                                types ?? Type.EmptyTypes, null);
            if (m != null)
            {
                try { m.Invoke(target, args); return true; }
                catch (Exception e) { Debug.LogWarning($"[{t.Name}.{n}] 呼び出し失敗: {e.Message}"); }
            }
        }
        return false;
    }
}
