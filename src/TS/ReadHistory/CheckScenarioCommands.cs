/*
 * Answers a Utage send-message command that asks whether a scenario key is already in the global
 * read history, and stores the answer in a named engine parameter. Handle returns false for any
 * other command name, so a dispatcher can pass the message on. For its own command it reads the
 * cells, resolves each one, joins them into a key and queries GlobalReadHistory.Instance. It then
 * writes the result with the bool and int try-setters first and the throwing setters after. Once
 * the command name matches, it returns true whatever happens.
 */
using UnityEngine;
using Utage;

namespace TS.ReadHistory
{
    /// <summary>
    /// "チェックのみ" のコマンド：
    ///   [[CheckScenario,TextureFile,TextFile,Label,Hash,ReturnParam]]
    /// GlobalReadHistory に ScenarioKey を問い合わせて、結果(bool)を ReturnParam に書き込む。
    /// </summary>
    public static class CheckScenarioCommands
    {
        // ここで扱うコマンド名
        private const string CmdName = "CheckScenario";

        /// <summary>
        /// コマンド実行本体
        /// </summary>
        /// <param name="engine">Utage エンジン</param>
        /// <param name="cmd">コマンド</param>
        /// <returns>自分のコマンドなら true、それ以外は false</returns>
        public static bool Handle(AdvEngine engine, AdvCommandSendMessage cmd)
        {
            // 自分のコマンドか？
            if (!ReadHistoryCmdAccessor.IsCommand(cmd, CmdName))
                return false;

            // ---- 引数取得（Arg2..Arg6）----
            string tex = cmd.ParseCellOptional<string>(AdvColumnName.Arg2, "");
            string txt = cmd.ParseCellOptional<string>(AdvColumnName.Arg3, "");
            string label = cmd.ParseCellOptional<string>(AdvColumnName.Arg4, "");
            string hval = cmd.ParseCellOptional<string>(AdvColumnName.Arg5, "");
            string retParam = cmd.ParseCellOptional<string>(AdvColumnName.Arg6, "");

            // ---- 戻り値パラメータ名のフォールバック：Arg6 が空なら IndexedArgs[4] を見る ----
            if (string.IsNullOrEmpty(retParam))
            {
                // 0 始まりの最後の引数が 4 番目 (= 6番目のセル) になる
                retParam = ReadHistoryCmdAccessor.GetArgString(cmd, 4);
            }
            // A null result from the index fallback becomes empty, and surrounding spaces are
            // removed so that " flag " names the parameter "flag".
            retParam = (retParam ?? "").Trim();

            // データ上に @Param 等として入っている可能性を踏まえ、まず生値→Paramの順で解決
            tex = ReadHistoryKeyUtil.ResolveLiteralOrParam(engine, tex);
            txt = ReadHistoryKeyUtil.ResolveLiteralOrParam(engine, txt);
            label = ReadHistoryKeyUtil.ResolveLiteralOrParam(engine, label);
            hval = ReadHistoryKeyUtil.ResolveLiteralOrParam(engine, hval);

            // ---- ScenarioKey 組み立て & 判定 ----
            string sk = ReadHistoryKeyUtil.JoinScenarioKey(tex, txt, label, hval);
            // With no GlobalReadHistory instance the answer is false rather than an exception.
            bool done = (GlobalReadHistory.Instance != null) && GlobalReadHistory.Instance.IsRead(sk);

            // ---- パラメータへ書き込み ----
            var prm = engine?.Param;
            // Still returns true because the command was recognised, even though nothing is
            // written.
            if (prm == null) { Debug.LogError("[ReadHistory] engine.Param is null"); return true; }

            // An empty name, after both the Arg6 lookup and the index fallback, leaves the result
            // only in the log.
            if (string.IsNullOrEmpty(retParam))
            {
                Debug.LogError("[ReadHistory] Return param name is empty");
                Debug.Log($"[ReadHistory] Check: {sk} -> {done} (to EMPTY)");
                return true;
            }

            // ---- bool または int でセット ----
            bool ok = prm.TrySetParameter(retParam, done);        // まず bool で
            // If the bool write is refused, the result is retried as 1 for read and 0 for unread.
            if (!ok)
                ok = prm.TrySetParameter(retParam, done ? 1 : 0);    // 次に int で

            if (!ok)
            {
                // The throwing setters come last: a failed bool set falls through to the int set,
                // and only if both throw is an error logged.
                try
                {
                    prm.SetParameterBoolean(retParam, done);
                    ok = true;
                }
                catch
                {
                    try
                    {
                        prm.SetParameterInt(retParam, done ? 1 : 0);
                        ok = true;
                    }
                    catch
                    {
                        Debug.LogError($"[ReadHistory] Failed to set param '{retParam}'.");
                    }
                }
            }

            Debug.Log($"[ReadHistory] Check: {sk} -> {done} (to {retParam})");
            // Every path after the command-name check ends here or in an earlier return true.
            return true;
        }
    }
}
