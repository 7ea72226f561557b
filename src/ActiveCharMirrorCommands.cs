/*
 * Copies per-character scenario parameters between a numbered slot, whose keys start with "C<n>_",
 * and the working slot "C0_". Handle picks the action from Arg2. Load and Save take the slot
 * number from Arg3, while LoadFromCurrent and SaveToCurrent build it from the 現在キャラID parameter.
 * Load copies all five name lists into C0_, but Save writes back only MirrorBool and MirrorInt, so
 * name, role, gender and the other read-only entries of a C<n>_ slot are never changed here. Each
 * key is copied on its own and any exception is swallowed, so one unreadable key does not stop the
 * rest.
 */
using System;
using UnityEngine;
using Utage;

/// <summary>
/// ActiveMirrorCommands  （現在キャラID と CID を使用／LoadAll 削除版）
/// ------------------------------------------------------------------
/// [SendMessage] 引数（例）:
///   Arg2 = LoadFromCurrent | Load | Save | SaveToCurrent
///   Arg3 = CID 数字 or "C形式"  （Load/Save のとき必須 → Load 例 : 3 / C3）
///
/// 例）
/// [SendMessage type="ActiveCharMirror" Arg2="Load" Arg3="C3"]
/// [SendMessage type="ActiveCharMirror" Arg2="Save" Arg3="C3"]
/// [SendMessage type="ActiveCharMirror" Arg2="LoadFromCurrent"]
/// [SendMessage type="ActiveCharMirror" Arg2="SaveToCurrent"]
/// </summary>
public static class ActiveCharMirrorCommands
{
    // ===== 対象パラメータ一覧（CパラメータだけでOK）=====

    // ★双方向同期（読み書き）対象：boolパラメータ
    private static readonly string[] MirrorBool = new string[]
    {
        "人外フラグ",
        "登場済みフラグ",
        "宿泊中フラグ",
        "追放済みフラグ",
        "失踪済みフラグ",
        "生存フラグ",

        "検査1_実行済み",
        "検査2_実行済み",
        "検査3_実行済み",
        "検査4_実行済み",

        "検査1_該当",
        "検査2_該当",
        "検査3_該当",
        "検査4_該当",

        "検査1_該当の確認済み",
        "検査2_該当の確認済み",
        "検査3_該当の確認済み",
        "検査4_該当の確認済み",

        "本日会話済み",

        // ★追加：双方向
        "擬態中フラグ",
        "来訪禁止フラグ",
        "保護対象フラグ",
    };

    // ★双方向同期（読み書き）対象：intパラメータ
    private static readonly string[] MirrorInt = new string[]
    {
        "部屋番号",
        "会話回数",
        "疑惑値",
        "信頼値",

        // ★追加：双方向
        "擬態クールダウン",
        "初登場日",
        "宿泊順カウンター",
        "退場順カウンター",
        "最終検査日",
        "最終会話日",
        "一時フラグ",
    };

    // ★片方向（読み込み時のみ）対象：stringパラメータ
    private static readonly string[] ReadonlyString = new string[]
    {
        "名前",
        "役割",
    };

    // ★片方向（読み込み時のみ）対象：boolパラメータ
    private static readonly string[] ReadonlyBool = new string[]
    {
        "性別_男性",
        "擬態候補フラグ",
    };

    // ★片方向（読み込み時のみ）対象：intパラメータ
    private static readonly string[] ReadonlyInt = new string[]
    {
        "サポート等級",
    };

    /// <summary>
    /// [SendMessage ...] entry
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        // Arg2 is matched case-sensitively, so "load" or a null Arg2 falls to the default branch
        // and only logs an error.
        string act = command.Arg2;

        switch (act)
        {
            case "LoadFromCurrent":
                LoadFromCurrent(engine);
                break;

            case "SaveToCurrent":
                SaveToCurrent(engine);
                break;

            case "Load":
                {
                    // Arg3 values "3", " 3 " and "c3" all become "C3". "C0", "-1" or an empty Arg3
                    // gives null, which is logged, and nothing is copied.
                    var cid = NormalizeArg3ToCid(command.Arg3);
                    if (cid == null) { Debug.LogError("[ActiveChar] Arg3(CID) is invalid for Load"); break; }
                    Load(engine, cid);
                }
                break;

            case "Save":
                {
                    var cid = NormalizeArg3ToCid(command.Arg3);
                    if (cid == null) { Debug.LogError("[ActiveChar] Arg3(CID) is invalid for Save"); break; }
                    Save(engine, cid);
                }
                break;

            default:
                Debug.LogError("[ActiveChar] Unknown subcommand: " + command.Arg2);
                break;
        }
    }

    /// <summary>
    /// Returns false for every command and ignores both arguments.
    /// </summary>
    public static bool? Wait(AdvEngine engine, AdvCommandSendMessage command)
    {
        return false;
    }

    // =================================================================
    // 補助：現在キャラIDからCIDを組み立て（"C"固定）
    // =================================================================
    private static string GetCurrentCharId(AdvEngine engine)
    {
        // A value of 7 yields "C7". A value of 0 or below counts as unset, and the null returned
        // makes both callers skip the copy.
        int id = engine.Param.GetParameterInt("現在キャラID");
        if (id <= 0)
        {
            Debug.LogError("[ActiveChar] 現在キャラID が未設定または不正です");
            return null;
        }
        return "C" + id.ToString();
    }

    // =================================================================
    // Arg3正規化：数字 "3" → "C3" ／ "C3" → "C3"
    // =================================================================
    private static string NormalizeArg3ToCid(string raw)
    {
        if (string.IsNullOrEmpty(raw)) return null;

        string t = raw.Trim();

        // すでに "C" 形式なら数字部分を検証して返す
        if (t.Length >= 2 && (t[0] == 'C' || t[0] == 'c'))
        {
            // A lowercase prefix is accepted, but the result is rebuilt as uppercase "C" plus the
            // parsed number, so "c03" becomes "C3". A lone "C" is too short and falls through to
            // the numeric check, which fails.
            if (int.TryParse(t.Substring(1), out int n) && n > 0)
                return "C" + n;

            return null;
        }

        // 純粋な数字なら "C"+数字
        if (int.TryParse(t, out int idOnly) && idOnly > 0)
            return "C" + idOnly;

        return null;
    }

    // =================================================================
    // CID検証（C3 など 0以下は不正）
    // =================================================================
    private static bool IsValidCid(string cid)
    {
        // Requires 'C' or 'c' followed by a positive integer, so "C0" is refused and the working
        // slot can never be copied onto itself.
        if (string.IsNullOrEmpty(cid)) return false;
        if (cid[0] != 'C' && cid[0] != 'c') return false;
        if (!int.TryParse(cid.Substring(1), out int n)) return false;
        return n > 0;
    }

    // =================================================================
    // 読み込み：C<CID>(現行) → C0_(同期用)
    // =================================================================
    private static void Load(AdvEngine engine, string charCid)
    {
        AdvParamManager p = engine.Param;
        // Keys are the slot prefix, an underscore and the list entry, so for "C3" the value of
        // "C3_疑惑値" goes to "C0_疑惑値".
        if (!IsValidCid(charCid))
        {
            Debug.LogError("[ActiveChar] Invalid CID: " + charCid);
            return;
        }

        // bool双方向
        foreach (var name in MirrorBool)
            SafeCopyBool(p, charCid + "_" + name, "C0_" + name);

        // int双方向
        foreach (var name in MirrorInt)
            SafeCopyInt(p, charCid + "_" + name, "C0_" + name);

        // string片方向（名前・役割）
        foreach (var name in ReadonlyString)
            SafeCopyString(p, charCid + "_" + name, "C0_" + name);

        // bool片方向（性別_男性・擬態候補フラグ）
        foreach (var name in ReadonlyBool)
            SafeCopyBool(p, charCid + "_" + name, "C0_" + name);

        // int片方向（サポート等級）
        foreach (var name in ReadonlyInt)
            SafeCopyInt(p, charCid + "_" + name, "C0_" + name);

        // This line is logged even when some keys failed, since each SafeCopy call swallows its
        // own exception.
        Debug.Log("[ActiveChar] " + charCid + "_ → C0_ : Load complete");
    }

    // =================================================================
    // 書き戻し：C0_(同期用) → C<CID](現行)
    // =================================================================
    private static void Save(AdvEngine engine, string charCid)
    {
        AdvParamManager p = engine.Param;
        // Same guard as Load; only the two Mirror lists follow, copied in the reverse direction of
        // Load.
        if (!IsValidCid(charCid))
        {
            Debug.LogError("[ActiveChar] Invalid CID: " + charCid);
            return;
        }

        // bool双方向
        foreach (var name in MirrorBool)
            SafeCopyBool(p, "C0_" + name, charCid + "_" + name);

        // int双方向
        foreach (var name in MirrorInt)
            SafeCopyInt(p, "C0_" + name, charCid + "_" + name);

        Debug.Log("[ActiveChar] C0_ → " + charCid + "_ : Save complete");
    }

    // =================================================================
    // 補助：現在キャラを Load / Save
    // =================================================================
    private static void LoadFromCurrent(AdvEngine engine)
    {
        // GetCurrentCharId has already logged the reason when it returns null.
        string cid = GetCurrentCharId(engine);
        if (string.IsNullOrEmpty(cid)) return;
        Load(engine, cid);
    }

    /// <summary>
    /// Counterpart of LoadFromCurrent: the slot comes from 現在キャラID and the write goes through Save.
    /// </summary>
    private static void SaveToCurrent(AdvEngine engine)
    {
        string cid = GetCurrentCharId(engine);
        if (string.IsNullOrEmpty(cid)) return;
        Save(engine, cid);
    }

    // =================================================================
    // SafeCopyヘルパー（キーが無い場合もスルー）
    // =================================================================
    private static void SafeCopyBool(AdvParamManager p, string src, string dst)
    {
        // The source is read before the target is written, so if reading throws, the target keeps
        // its old value. Any exception from either call is ignored.
        try { p.TrySetParameter(dst, p.GetParameterBoolean(src)); } catch { /* ignore */ }
    }

    private static void SafeCopyInt(AdvParamManager p, string src, string dst)
    {
        try { p.TrySetParameter(dst, p.GetParameterInt(src)); } catch { /* ignore */ }
    }

    private static void SafeCopyString(AdvParamManager p, string src, string dst)
    {
        try { p.TrySetParameter(dst, p.GetParameterString(src)); } catch { /* ignore */ }
    }
}
