/*
 * Numbers characters C1 to C50 in the order they left. Each character whose expelled or missing
 * flag is set, and whose exit-order counter is not yet positive, gets the next value from a
 * running counter parameter. Handle reads the mode and an optional single index by reflection, and
 * only "CountsUp" does anything. DoCountsUp settles the next number, assigns through
 * AssignIfExitedAndUnassigned, and stores the advanced counter only when at least one character
 * was numbered. Example: stored counter 0 and highest existing counter 3 give next 4, so newly
 * exited C7 and C9 get 4 and 5, and 6 is stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utage;

public static class ExitOrderCommands
{
    private const bool VERBOSE = true;

    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null || command == null)
        {
            Debug.LogWarning("[ExitOrder] engine or command is null");
            return;
        }

        string mode = GetArg(command, 2);
        string val3 = GetArg(command, 3);
        Debug.Log($"[ExitOrder] Handle start: Name={command.Name}, Arg2='{mode}', Arg3='{val3}'");

        // An Arg3 of "C12" or "12" numbers only C12. A blank, unparsable or out-of-range Arg3 such
        // as "C99" falls back to scanning all fifty characters.
        if (StringEquals(mode, "CountsUp"))
        {
            if (TryParseSingleIndex(val3, out int single))
            {
                DoCountsUp(engine, single, singleOnly: true);
            }
            else
            {
                DoCountsUp(engine, -1, singleOnly: false);
            }
            return;
        }

        Debug.LogWarning($"[ExitOrder] Unsupported mode: {mode}");
    }

    private static void DoCountsUp(AdvEngine engine, int indexOrMinus1, bool singleOnly)
    {
        if (engine.Param == null)
        {
            Debug.LogWarning("[ExitOrder] AdvParamManager is null");
            return;
        }

        int next = SafeGetInt(engine, "退場順_次番号", -1);
        // A stored counter of zero or less, or an unreadable one (read as -1), is rebuilt from the
        // highest counter already assigned. Numbering then continues after the existing values
        // instead of restarting at 1.
        if (next <= 0)
        {
            int maxAssigned = GetMaxAssignedExitOrder(engine); // 全範囲で最大値
            next = (maxAssigned <= 0) ? 1 : (maxAssigned + 1);
            Debug.Log($"[ExitOrder] Next initialized by scanning: next={next} (maxAssigned={maxAssigned})");
        }

        int assigned = 0;
        int lastIdx = -1;
        int lastVal = -1;

        if (singleOnly && indexOrMinus1 >= 1 && indexOrMinus1 <= 50)
        {
            if (AssignIfExitedAndUnassigned(engine, indexOrMinus1, ref next, out int v))
            {
                assigned = 1;
                lastIdx = indexOrMinus1;
                lastVal = v;
            }
        }
        else
        {
            for (int i = 1; i <= 50; i++)
            {
                if (AssignIfExitedAndUnassigned(engine, i, ref next, out int v))
                {
                    assigned++;
                    lastIdx = i;
                    lastVal = v;
                }
            }
        }

        // The counter is written back only when something was assigned, so a run with no targets
        // leaves the stored value untouched.
        if (assigned > 0)
        {
            TrySetInt(engine, "退場順_次番号", next);
            Debug.Log($"[ExitOrder] CountsUp: assigned={assigned}, last=C{lastIdx}->{lastVal}, next={next}");
        }
        else
        {
            Debug.Log("[ExitOrder] CountsUp: no target found (nothing assigned)");
        }
    }

    /// <summary>
    /// next advances only when this character is numbered. On a skip, assignedValue stays -1 and
    /// next is unchanged, so the caller's loop hands out consecutive numbers.
    /// </summary>
    private static bool AssignIfExitedAndUnassigned(AdvEngine engine, int i, ref int next, out int assignedValue)
    {
        assignedValue = -1;

        bool expelled = GetBool(engine, $"C{i}_追放済みフラグ");
        bool missing  = GetBool(engine, $"C{i}_失踪済みフラグ");
        bool isExited = expelled || missing;

        if (!isExited)
        {
            Debug.Log($"[ExitOrder][skip] C{i}: flags -> expelled={expelled}, missing={missing}");
            return false;
        }

        // An unreadable counter reads as 0 and counts as unassigned. Any positive value means the
        // character is already numbered, so it is never numbered again.
        int cur = SafeGetInt(engine, $"C{i}_退場順カウンター", 0);
        if (cur > 0)
        {
            Debug.Log($"[ExitOrder][skip] C{i}: already assigned ({cur})");
            return false;
        }

        assignedValue = next;
        TrySetInt(engine, $"C{i}_退場順カウンター", assignedValue);
        next = next + 1;

        Debug.Log($"[ExitOrder] assigned C{i}_退場順カウンター = {assignedValue}");
        return true;
    }

    // 現在の最大割当値を取得
    private static int GetMaxAssignedExitOrder(AdvEngine engine)
    {
        int max = 0;
        for (int i = 1; i <= 50; i++)
        {
            int v = SafeGetInt(engine, $"C{i}_退場順カウンター", 0);
            if (v > max) max = v;
        }
        return max;
    }

    // ---- Param helpers ----
    private static bool GetBool(AdvEngine engine, string name)
    {
        try { return engine.Param.GetParameterBoolean(name); }
        catch { return false; }
    }

    private static int SafeGetInt(AdvEngine engine, string name, int defVal)
    {
        try { return engine.Param.GetParameterInt(name); }
        catch { return defVal; }
    }

    private static void TrySetInt(AdvEngine engine, string name, int value)
    {
        try
        {
            if (!engine.Param.TrySetParameter(name, value))
                Debug.LogWarning("[ExitOrder] TrySet failed (Int): " + name);
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ExitOrder] TrySetInt exception on " + name + ": " + e.Message);
        }
    }

    // ---- Argument/string helpers ----
    private static string GetArg(AdvCommandSendMessage command, int index1based)
    {
        // Tries three sources in turn: first a string property ArgN, then an Args list indexed
        // from zero (ArgN maps to element N-1), then a ParseCell object's GetString method called
        // with N. Returns null if none applies or any step throws.
        if (command == null || index1based <= 0) return null;
        try
        {
            var t = command.GetType();

            var pArg = t.GetProperty($"Arg{index1based}");
            if (pArg != null && pArg.PropertyType == typeof(string))
                return pArg.GetValue(command) as string;

            var pArgs = t.GetProperty("Args");
            if (pArgs != null)
            {
                var list = pArgs.GetValue(command) as System.Collections.IList;
                int zero = index1based - 1;
                if (list != null && zero >= 0 && zero < list.Count)
                    return list[zero]?.ToString();
            }

            var pParse = t.GetProperty("ParseCell");
            if (pParse != null)
            {
                var wrapper = pParse.GetValue(command);
                if (wrapper != null)
                {
                    var mi = wrapper.GetType().GetMethod("GetString");
                    if (mi != null) return mi.Invoke(wrapper, new object[] { index1based })?.ToString();
                }
            }
        }
        catch { /* noop */ }
        return null;
    }

    private static bool StringEquals(string a, string b)
    {
        // Trims both sides and ignores case. Two nulls compare equal, but null against a word does
        // not, so a missing mode is reported as unsupported.
        return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    private static bool TryParseSingleIndex(string s, out int index)
    {
        index = -1;
        if (string.IsNullOrEmpty(s))
            return false;

        s = s.Trim();
        if (s.StartsWith("C", StringComparison.OrdinalIgnoreCase))
            s = s.Substring(1);

        // Only 1 to 50 is accepted, which matches the scan range. "c7" also works, because the
        // prefix check ignores case.
        if (int.TryParse(s, out int v) && v >= 1 && v <= 50)
        {
            index = v;
            return true;
        }
        return false;
    }
}
