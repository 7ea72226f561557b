/*
 * Marks each character slot from C1 to C50 that passes the requested filters as lodging and
 * appeared, and clears its expelled and missing flags; INCLUDEC0 adds C0. Option flags come from
 * the command's arguments, read through reflection by EnumerateArgs and split into
 * case-insensitive tokens by ParseFlags. With RESETROOM the lodging targets get room numbers from
 * 1 in order, and afterwards SetCountCommands.Handle is called with the same command. DRYRUN stops
 * after the targets are counted, before any parameter is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Utage;

/// <summary>
/// 全キャラ { TRUE一括追加 } の一括登用コマンド
/// ------------------------------------------------------
/// [SendMessage] 引数(Arg2以降)に、複数フラグを「;」や「,」や半角スペース区切りで列挙可能。
/// 例）[SendMessage type="AddAllCharacter"
///         Arg2="ONLYHUMANS;RESETROOM;IGNOREDEAD;ONLYFEMALE"]
///
/// type名は AdvCommandManager への登録内容に合わせて "AddAllCharacter" としています。
/// （既存の [SendMessage type="NPCGridclear"] などのスタイルに従っています）
/// </summary>
public static class AddAllCharacterCommands
{
    /// <summary>
    /// [SendMessage ...] から呼ばれるエントリ
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null)
        {
            Debug.LogError("[AddAllCharacter] engine is null");
            return;
        }

        // ==== フラグ取得（Arg2以降の任意文字列をまとめて解析）====
        var flags = ParseFlags(command);

        // Lookups ignore case because of the set's comparer, and several flags accept spelling
        // variants, e.g. ONLYHUMAN works like ONLYHUMANS.
        bool includeC0 = flags.Contains("INCLUDEC0");
        bool resetRoom = flags.Contains("RESETROOM");
        bool ignoreDead = flags.Contains("IGNOREDEAD");
        bool onlyHumans = flags.Contains("ONLYHUMANS") || flags.Contains("ONLYHUMAN");
        bool onlyYoukai = flags.Contains("ONLYYOUKAI") || flags.Contains("ONLYYOKAI");
        bool onlyFemale = flags.Contains("ONLYFEMALE") || flags.Contains("FEMALEONLY") || flags.Contains("WOMENONLY");
        bool dryRun = flags.Contains("DRYRUN");

        // HUMANSFIRST only changes the room order, so it has no effect without RESETROOM.
        bool humansFirst = flags.Contains("HUMANSFIRST") || flags.Contains("SKIPNONHUMAN");

        // 互排他補正：ONLYHUMANS優先
        if (onlyHumans && onlyYoukai)
        {
            // When both scope flags are given, ONLYHUMANS wins and the run keeps only humans.
            onlyYoukai = false;
        }

        string scopeLabel = onlyHumans ? "Humans" : (onlyYoukai ? "Youkai" : "All");
        string genderLabel = onlyFemale ? "Female" : "All";

        Debug.Log($"[AddAllCharacter] start (includeC0={includeC0}, resetRoom={resetRoom}, ignoreDead={ignoreDead}, only={scopeLabel}, gender={genderLabel}, dryRun={dryRun})");

        // ==== 対象決定（C0を含むかどうか）====
        int min = includeC0 ? 0 : 1;
        // The upper bound is fixed, so slots above C50 are never touched.
        int max = 50;

        var targets = new List<int>();

        for (int id = min; id <= max; id++)
        {
            // When a key cannot be read the defaults apply: a missing 人外フラグ counts as human, a
            // missing 生存フラグ as alive and a missing 性別_男性 as female.
            bool isHuman = !GetBoolSafe(engine, $"C{id}_人外フラグ", false);
            bool isAlive = GetBoolSafe(engine, $"C{id}_生存フラグ", true);
            bool isFemale = !GetBoolSafe(engine, $"C{id}_性別_男性", false);

            // The filters combine with AND. For example, with ONLYHUMANS and ONLYFEMALE, a C5 with
            // 人外フラグ=true is skipped by the first check and a human male by the last. Without
            // IGNOREDEAD, dead characters are kept and will be set to lodging.
            if (ignoreDead && !isAlive) continue;
            if (onlyHumans && !isHuman) continue;
            if (onlyYoukai && isHuman) continue;
            if (onlyFemale && !isFemale) continue;

            targets.Add(id);
        }

        Debug.Log($"[AddAllCharacter] target count = {targets.Count}");

        // Returns before any write and before SetCount, so a dry run only logs the parsed flags
        // and the target count.
        if (dryRun)
        {
            Debug.Log("[AddAllCharacter] dryRun=true → 値は変更しません。");
            return;
        }

        // ==== 一括登用：フラグを TRUE に揃える ====
        int success = 0;
        int skipped = 0;

        foreach (int id in targets)
        {
            try
            {
                // SetBool catches its own failures and logs a warning, so success counts each id
                // whose four calls returned.
                SetBool(engine, $"C{id}_宿泊中フラグ", true);
                SetBool(engine, $"C{id}_登場済みフラグ", true);

                // 事故防止の最低限：
                // 宿泊中にしたのに「追放済み」「失踪済み」だと、SetCountやC死体ボタン判定と矛盾する可能性がある。
                SetBool(engine, $"C{id}_追放済みフラグ", false);
                SetBool(engine, $"C{id}_失踪済みフラグ", false);

                success++;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[AddAllCharacter] set failed C{id}: {ex.Message}");
                skipped++;
            }
        }

        Debug.Log($"[AddAllCharacter] set 宿泊中=TRUE : success={success} skip={skipped}");

        // ==== 部屋番号の振り直し（RESETROOM）====
        // HUMANSFIRST 指定時は人間 → 人外の順で 1 から割り当てる
        if (resetRoom)
        {
            try
            {
                // The lodging flag is re-read for each target, so an id whose 宿泊中フラグ does not read
                // true gets no room. Example: targets 1, 2, 3 with only 2 non-human. HUMANSFIRST
                // gives the order 1, 3, 2 with rooms 1, 2, 3, while the plain order gives rooms 1,
                // 2, 3 to ids 1, 2, 3.
                var order = new List<int>();

                if (humansFirst)
                {
                    foreach (int id in targets)
                    {
                        if (GetBoolSafe(engine, $"C{id}_宿泊中フラグ", false) && !GetBoolSafe(engine, $"C{id}_人外フラグ", false))
                            order.Add(id);
                    }
                    foreach (int id in targets)
                    {
                        if (GetBoolSafe(engine, $"C{id}_宿泊中フラグ", false) && GetBoolSafe(engine, $"C{id}_人外フラグ", false))
                            order.Add(id);
                    }
                }
                else
                {
                    foreach (int id in targets)
                    {
                        if (GetBoolSafe(engine, $"C{id}_宿泊中フラグ", false))
                            order.Add(id);
                    }
                }

                // Only ids in order are renumbered; characters outside the targets keep their
                // 部屋番号.
                int room = 1;
                foreach (int id in order)
                {
                    SetInt(engine, $"C{id}_部屋番号", room);
                    room++;
                }

                // When order is empty this logs 1..0.
                Debug.Log($"[AddAllCharacter] room assigned 1..{room - 1}");
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[AddAllCharacter] room assign failed: " + ex.Message);
            }
        }

        // ==== 最後に SetCount と同等の更新を自動的に呼ぶ（Awake中でも落ちないように保護）====
        try
        {
            // Runs even when no target was found; the headcounts read afterwards are used only for
            // this log line.
            SetCountCommands.Handle(engine, command);

            int human = GetIntSafe(engine, "宿泊人数_人間", 0);
            int youkai = GetIntSafe(engine, "宿泊人数_人外", 0);

            Debug.Log($"[AddAllCharacter] call SetCount -> human={human}, youkai={youkai}");
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[AddAllCharacter] SetCount failed (no fatal): " + ex.Message);
        }

        Debug.Log("[AddAllCharacter] done");
    }

    // =============================
    // 内部ヘルパー
    // =============================

    /// <summary>
    /// Arg2以降に渡された文字列を解析し、大文字化して tokens として返す。
    /// ";" "," 空白 などの区切りをサポート。
    /// </summary>
    private static HashSet<string> ParseFlags(AdvCommandSendMessage command)
    {
        // The comparer already ignores case and the tokens are also upper-cased, so
        // "onlyHumans;RESETROOM, OnlyHumans" yields ONLYHUMANS and RESETROOM once each. Separators
        // are semicolon, comma, space, full-width space and tab.
        var tokens = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var printed = new List<string>();

        foreach (var arg in EnumerateArgs(command))
        {
            if (string.IsNullOrWhiteSpace(arg)) continue;
            var parts = arg.Split(new[] { ';', ',', ' ', '\u3000', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var p in parts)
            {
                var up = p.Trim().ToUpperInvariant();
                // Bare TRUE or FALSE tokens are dropped so they never become flags.
                if (up == "TRUE" || up == "FALSE") continue;
                if (tokens.Add(up)) printed.Add(up);
            }
        }

        if (printed.Count > 0)
            Debug.Log("[AddAllCharacter] parsed flags: " + string.Join(", ", printed));
        else
            Debug.Log("[AddAllCharacter] parsed flags: <none>");

        return tokens;
    }

    /// <summary>
    /// Utage.AdvCommandSendMessage から Arg2以降を安全に取り出す軽い反射ヘルパー。
    /// バージョン差に強くするため、複数の可能性をトライします。
    /// </summary>
    private static IEnumerable<string> EnumerateArgs(AdvCommandSendMessage cmd)
    {
        // Tries several ways of reading arguments and uses only the first one the type offers,
        // even if it yields nothing. The order is a GetArgString or GetString method, then an
        // Args, Arguments or Params collection, then Arg1..Arg12 properties, then fields with
        // those names.
        var t = cmd.GetType();

        // 1) よくあるメソッド：GetArgString(int) / GetString(int)
        var m = t.GetMethod("GetArgString", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            ?? t.GetMethod("GetString", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (m != null)
        {
            // Arg2以降は最大で12個を想定（多い場合は増やしてOK）
            for (int i = 0; i < 12; i++)
            {
                string s = null;
                // Indexes 0 to 11 are tried; an index that throws or returns an empty value is
                // skipped, so gaps are allowed.
                try { s = (string)m.Invoke(cmd, new object[] { i }); } catch { /* ignore */ }
                if (!string.IsNullOrEmpty(s)) yield return s;
            }
            yield break;
        }

        // 2) プロパティ Args / Arguments（配列やリスト）
        var pArgs = t.GetProperty("Args") ?? t.GetProperty("Arguments") ?? t.GetProperty("Params");
        var any = pArgs?.GetValue(cmd);
        // Array is checked before IList. Null elements come through as empty strings, which
        // ParseFlags skips.
        if (any is System.Array arr)
        {
            foreach (var o in arr) yield return o?.ToString() ?? "";
            yield break;
        }
        if (any is System.Collections.IList list)
        {
            foreach (var o in list) yield return o?.ToString() ?? "";
            yield break;
        }

        // 3) Arg1..Arg12 のプロパティやフィールド
        bool anyProp = false;
        // Arg1 is included too, so any flag word in it is parsed as well. Fields are read only
        // when no Arg property exists.
        for (int i = 1; i <= 12; i++)
        {
            var p = t.GetProperty($"Arg{i}", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (p != null)
            {
                anyProp = true;
                var s = p.GetValue(cmd)?.ToString() ?? "";
                if (!string.IsNullOrEmpty(s)) yield return s;
            }
        }
        if (anyProp) yield break;

        for (int i = 1; i <= 12; i++)
        {
            var f = t.GetField($"Arg{i}", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null)
            {
                var s = f.GetValue(cmd)?.ToString() ?? "";
                if (!string.IsNullOrEmpty(s)) yield return s;
            }
        }
    }

    /// <summary>Boolを安全に取得</summary>
    private static bool GetBoolSafe(AdvEngine engine, string key, bool defaultValue = false)
    {
        // If the typed getter throws, the value is read as a string and parsed, so "true" or
        // "False" still work; anything else returns defaultValue.
        try { return engine.Param.GetParameterBoolean(key); }
        catch
        {
            try
            {
                var s = engine.Param.GetParameterString(key);
                if (!string.IsNullOrEmpty(s) && bool.TryParse(s, out var b)) return b;
            }
            catch { /* ignore */ }
            return defaultValue;
        }
    }

    /// <summary>Intを安全に取得</summary>
    private static int GetIntSafe(AdvEngine engine, string key, int defaultValue = 0)
    {
        // Same fallback as GetBoolSafe, e.g. a stored string "4" returns 4.
        try { return engine.Param.GetParameterInt(key); }
        catch
        {
            try
            {
                var s = engine.Param.GetParameterString(key);
                if (!string.IsNullOrEmpty(s) && int.TryParse(s, out var v)) return v;
            }
            catch { /* ignore */ }
            return defaultValue;
        }
    }

    /// <summary>Boolを安全に設定</summary>
    private static void SetBool(AdvEngine engine, string key, bool value)
    {
        try { engine.Param.SetParameterBoolean(key, value); }
        catch
        {
            // The fallback stores bool.ToString(), which is "True" or "False".
            try { engine.Param.SetParameterString(key, value.ToString()); }
            catch { Debug.LogWarning($"[AddAllCharacter] Bool Param '{key}' の設定に失敗"); }
        }
    }

    /// <summary>Intを安全に設定</summary>
    private static void SetInt(AdvEngine engine, string key, int value)
    {
        try
        {
            var t = engine.Param.GetType();
            // The method is looked up by the exact signature (string, int). If the type has none,
            // the value is stored as a string, e.g. 3 becomes "3". An exception from the invoke
            // also ends in the string fallback.
            var m = t.GetMethod("TrySetParameter", new[] { typeof(string), typeof(int) });
            if (m != null) { m.Invoke(engine.Param, new object[] { key, value }); return; }
            engine.Param.SetParameterString(key, value.ToString());
        }
        catch
        {
            try { engine.Param.SetParameterString(key, value.ToString()); }
            catch { Debug.LogWarning($"[AddAllCharacter] Int Param '{key}' の設定に失敗"); }
        }
    }

    // =============================
    // [SendMessage] 共通の終端
    // =============================
    public static bool? Wait(AdvEngine engine, AdvCommandSendMessage command)
    {
        // Returns false for every command and ignores both arguments.
        return false;
    }
}
