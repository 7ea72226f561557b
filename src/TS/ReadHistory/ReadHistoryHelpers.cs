/*
 * Small static helpers over Utage's command and parameter types. One pair tests a SendMessage
 * command's name and reads its argument columns by offset. The other resolves a value that may
 * name a parameter, and joins four parts into a key separated by "|".
 */
using Utage;

namespace TS.ReadHistory
{
    /// <summary>
    /// AdvCommandSendMessage の読み取り補助。
    /// </summary>
    public static class ReadHistoryCmdAccessor
    {
        public static bool IsCommand(AdvCommandSendMessage cmd, string name)
        {
            return cmd != null && cmd.Name == name;
        }

        /// <summary>index 0 が Arg2。範囲外は null。</summary>
        public static string GetArgString(AdvCommandSendMessage cmd, int index)
        {
            // Valid indices run from 0 to Arg6 minus Arg2, so index 1 reads column Arg3. An empty
            // string is passed as the default for a missing cell.
            if (cmd == null || index < 0 || index > AdvColumnName.Arg6 - AdvColumnName.Arg2) return null;
            return cmd.ParseCellOptional<string>(AdvColumnName.Arg2 + index, "");
        }
    }

    /// <summary>
    /// ScenarioKey の組み立て補助。
    /// </summary>
    public static class ReadHistoryKeyUtil
    {
        /// <summary>s という名前の Param があればその値、なければ s そのもの。</summary>
        public static string ResolveLiteralOrParam(AdvEngine engine, string s)
        {
            if (string.IsNullOrEmpty(s) || engine?.Param == null) return s;
            return engine.Param.TryGetParameter(s, out var value) && value != null ? value.ToString() : s;
        }

        public static string JoinScenarioKey(string tex, string txt, string label, string hash)
        {
            return $"{tex}|{txt}|{label}|{hash}";
        }
    }
}
