using UnityEngine;
using Utage;

public static class JumpCommands
{
    /// <summary>
    /// Usage (CSV row):
    ///   SendMessage, Jump, &lt;IntOrVar&gt;, [&lt;IntOrVar&gt; x0..4]  → Jumps to "Sub_{各引数}" in concatenated form
    /// Example:
    ///   SendMessage,Jump,1017,1,1,nn → Jumps to "Sub_1017_1_1_{nn の値}"
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (string.IsNullOrEmpty(command.Arg2))
        {
            Debug.LogError("[Jump] 引数不足: 形式は 'SendMessage, Jump, <ParamOrInt>, [<ParamOrInt> ...]'");
            return;
        }

        string[] args = new string[] { command.Arg2, command.Arg3, command.Arg4, command.Arg5, command.Arg6 };
        string label = "Sub";

        for (int i = 0; i < args.Length; i++)
        {
            string token = args[i];
            if (string.IsNullOrEmpty(token)) continue;

            // Resolve as integer literal or Int param
            string resolved;
            if (!TryResolveIntToString(engine, token, out resolved))
            {
                Debug.LogError($"[Jump] 引数{i+2} '{token}' を Int として解決できませんでした");
                return;
            }
            label = $"{label}_{resolved}";
        }

        if (label == "Sub")
        {
            Debug.LogError("[Jump] 有効な引数がありません（Arg2～Arg6 が空）");
            return;
        }

        Debug.Log($"[Jump] Jump to {label}");
        engine.JumpScenario(label);
    }

    public static bool? Wait(AdvEngine engine, AdvCommandSendMessage command)
    {
        // Jumpは即時なので、待機なし
        return false;
    }

    private static bool TryResolveIntToString(AdvEngine engine, string token, out string value)
    {
        value = null;

        // First: direct integer (no parsing needed)
        if (int.TryParse(token, out var direct))
        {
            value = direct.ToString();
            return true;
        }

        // Else: treat token as an Int param name
        try
        {
            int resolved = engine.Param.GetParameterInt(token);
            value = resolved.ToString();
            return true;
        }
        catch { /* fall through */ }

        return false;
    }
}
