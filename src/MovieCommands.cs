/*
 * Runs movie playback commands sent from Utage scenario messages on one scene object, the default
 * "homeMovie" target, which is found or created from a prefab and whose VideoPlayer is configured,
 * played, paused, sped up, stopped or re-volumed. Handle picks a Do* method by command name, and
 * each one parses its cell arguments through GetArgOr and the Parse helpers. DoStart attaches two
 * helper components to the player. MovieVolumeFollower re-applies the clip volume times the
 * SoundManager master and SE volume every frame, and MovieInputController lets arrow keys or the
 * D-pad change speed and step through numbered clips. A playback speed of 0 is the shared paused
 * state that DoPause writes and that the controller reads.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Utage;
using System.Globalization;
using System.Collections;
using System.Text.RegularExpressions;

public static class MovieCommands
{
    /// <summary>
    /// Every command handler works on the scene object with this exact name; none of them reads a
    /// target name from the command.
    /// </summary>
    const string DefaultTarget = "homeMovie";

    /// <summary>
    /// Command names are matched exactly; any other name falls through the switch and does nothing.
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "MovieStart":  DoStart(engine, command); break;
            case "MovieStop":   DoStop(engine, command); break;
            case "MoviePause":  DoPause(engine, command); break;
            case "MovieResume": DoResume(engine, command); break;
            case "MovieSpeed":  DoSpeed(engine, command); break;
            case "MovieVolume": DoVolume(engine, command); break;
        }
    }

    // ここは使わないなら常に false でOK
    public static bool Wait(AdvEngine engine, AdvCommandSendMessage command) => false;

    // ==========================
    // MovieController
    // 有効化中：ゲームパッドの十字キー（D-pad）/ 矢印キー
    //   Up/Down    : 再生速度を変更（一時停止中は無効）
    //   Right      : 次の連番クリップへ（無ければ 01 に戻す）
    //   Left       : 前の連番クリップへ
    //   X / joystick button 1 : 速度 1.0x
    // ==========================
    class MovieInputController : MonoBehaviour
    {
        public VideoPlayer VP;

        /// <summary>
        /// DoStart overwrites ResourceDir and BaseName with the resolved Resources folder and clip
        /// name; clip switching loads siblings of BaseName from ResourceDir.
        /// </summary>
        public string ResourceDir = "TS/Movie";
        public string BaseName = "";
        public bool LoopSetting = true;

        /// <summary>
        /// Speeds set through the keys stay within 0.5x to 2.0x in 0.1 steps.
        /// </summary>
        const float MinSpeed = 0.5f;
        const float MaxSpeed = 2.0f;
        const float Step = 0.1f;

        // キャンセルボタン（joystick button 1）
        const int JoystickCancelButton = 1;

        /// <summary>
        /// Last frame's raw axis values, so a held stick counts as a single press.
        /// </summary>
        float _prevH = 0f;
        float _prevV = 0f;

        void OnEnable()
        {
            // Resetting to 0 means a stick already held when the component is re-enabled fires
            // once on the first frame.
            _prevH = 0f;
            _prevV = 0f;
        }

        void Update()
        {
            if (!gameObject.activeInHierarchy) return;

            // UIが別オブジェクトを選択中なら割り込み防止
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
                return;

            // デジタル寄り判定（0.5前後スティック対応）
            float hRaw = Input.GetAxisRaw("Horizontal");
            float vRaw = Input.GetAxisRaw("Vertical");

            // A direction fires only on the frame the axis crosses 0.5. For example, with a
            // previous value of 0.3 and a current one of 0.8 it fires, and on the next frame the
            // previous value is 0.8, so it does not.
            bool h_r = (hRaw > 0.5f && _prevH <= 0.5f);
            bool h_l = (hRaw < -0.5f && _prevH >= -0.5f);
            bool v_u = (vRaw > 0.5f && _prevV <= 0.5f);
            bool v_d = (vRaw < -0.5f && _prevV >= -0.5f);

            // キーボードの矢印でも正しく動くように（既存挙動に加算のみ）
            h_r |= Input.GetKeyDown(KeyCode.RightArrow);
            h_l |= Input.GetKeyDown(KeyCode.LeftArrow);
            v_u |= Input.GetKeyDown(KeyCode.UpArrow);
            v_d |= Input.GetKeyDown(KeyCode.DownArrow);

            // X / joystick button 1 を速度リセットに使用
            bool resetSpeed = Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.JoystickButton1);

            // 一時停止中は Up/Down ガード
            if (VP != null && Mathf.Approximately(VP.playbackSpeed, 0f))
            {
                v_u = false;
                v_d = false;
            }

            // ===== Up/Down：倍率 =====
            if (v_u) NudgeSpeed(Step);
            if (v_d) NudgeSpeed(-Step);

            // ===== Left/Right：クリップ切替 =====
            if (h_r) TrySwitchClip(+1, rollbackToOneIfMissing: true);
            if (h_l) TrySwitchClip(-1, rollbackToOneIfMissing: false);

            // 速度=1.0x に戻す ※ 一時停止中は無効
            if (resetSpeed && !Mathf.Approximately(VP.playbackSpeed, 0f))
                SetSpeedExact(1.0f);

            _prevH = hRaw;
            _prevV = vRaw;
        }

        // 再生速度を delta だけ変更
        void NudgeSpeed(float delta)
        {
            if (VP == null) return;

            float cur = VP.playbackSpeed;
            // For example, 1.95 plus 0.1 is clamped to 2.0, and a speed of 3.0 set by DoSpeed
            // becomes 2.0 on the first Up press.
            float next = Mathf.Clamp(cur + delta, MinSpeed, MaxSpeed);
            VP.playbackSpeed = next;

            // The speed label is looked up anew on every change; without a ToggleMovieImage in the
            // scene only the player changes.
            var ui = Object.FindObjectOfType<ToggleMovieImage>();
            if (ui) ui.UpdateSpeedLabel(next);
        }

        void SetSpeedExact(float value)
        {
            if (VP == null) return;

            VP.playbackSpeed = Mathf.Clamp(value, MinSpeed, MaxSpeed);

            var ui = Object.FindObjectOfType<ToggleMovieImage>();
            if (ui) ui.UpdateSpeedLabel(VP.playbackSpeed);
        }

        // ===== VOICE01 ⇔ VOICE02... 切替（再生速度は維持） =====
        void TrySwitchClip(int delta, bool rollbackToOneIfMissing)
        {
            if (VP == null) return;

            // 起動時に BaseName が空でも、今のclip名から拾えるようにする
            if (string.IsNullOrEmpty(BaseName))
            {
                // When DoStop has cleared BaseName, the current clip's name is used instead; with
                // no clip, switching does nothing.
                BaseName = (VP.clip != null) ? VP.clip.name : "";
                if (string.IsNullOrEmpty(BaseName)) return;
            }

            // The lazy prefix and trailing digits split "VOICE01" into "VOICE" and "01", two
            // digits; a name without trailing digits cannot be stepped.
            Match m = Regex.Match(BaseName, @"^(.*?)(\d+)$");
            if (!m.Success) return;

            string prefix = m.Groups[1].Value;
            string numStr = m.Groups[2].Value;
            int digits = numStr.Length;

            if (!int.TryParse(numStr, out int num)) return;
            int next = num + delta;
            // Stepping left from number 0 is refused, but stepping from 01 still tries "00".
            if (next < 0) return;

            string dir = string.IsNullOrEmpty(ResourceDir) ? "TS/Movie" : ResourceDir;

            // まず指定方向へ
            {
                // The zero-padded format keeps the width, so 1 becomes "02" with two digits, while
                // 99 plus 1 becomes "100".
                string nextNum = next.ToString(new string('0', digits));
                string nextBase = prefix + nextNum;

                var clip = Resources.Load<VideoClip>(dir + "/" + nextBase);
                if (clip != null)
                {
                    SwitchTo(clip, nextBase);
                    return;
                }
            }

            // 次が存在しないなら VOICE01 に戻す
            if (rollbackToOneIfMissing)
            {
                string num1 = (1).ToString(new string('0', digits));
                string voice1 = prefix + num1;

                // 既にVOICE01なら何もしない
                if (string.Equals(BaseName, voice1, System.StringComparison.Ordinal))
                    return;

                var clip1 = Resources.Load<VideoClip>(dir + "/" + voice1);
                if (clip1 != null)
                    SwitchTo(clip1, voice1);
            }
        }

        void SwitchTo(VideoClip clip, string newBaseName)
        {
            float prevSpeed = VP.playbackSpeed;
            // A paused clip stays paused after the switch, because speed 0 is reapplied after
            // Play.
            bool wasPausedVideo = Mathf.Approximately(prevSpeed, 0f); // 一時停止中だった場合

            VP.clip = clip;
            VP.isLooping = LoopSetting;

            // 再生速度を保つ（一時停止中は 0 のまま）
            float speedToApply = wasPausedVideo ? 0f : Mathf.Clamp(prevSpeed, MinSpeed, MaxSpeed);

            // BaseName is updated at once, before preparation finishes, so a quick second press
            // steps on from the new clip.
            StartCoroutine(PlayPrepared(speedToApply));
            BaseName = newBaseName;
        }

        IEnumerator PlayPrepared(float speed)
        {
            // The speed is set after Play, once the clip is prepared.
            VP.Prepare();
            while (!VP.isPrepared) yield return null;

            VP.Play();
            VP.playbackSpeed = speed;
        }
    }

    // 今のVideoPlayerを参照して音量/モードを即反映（既存）
    class MovieVolumeFollower : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Video.VideoPlayer VP;
        /// <summary>
        /// When true, audio stays off whatever the volumes are; DoStart and DoVolume set it when
        /// the requested clip volume is about 0.
        /// </summary>
        public bool ForceNoneMode = false;
        /// <summary>
        /// Clip volume from 0 to 1, multiplied each frame by the SoundManager master and SE
        /// volumes.
        /// </summary>
        public float MovieClipVolume = 1f;
        private float _lastEff = -1f;

        void Awake()
        {
            if (VP) VP.EnableAudioTrack(0, true);
        }

        void OnEnable() => ApplyNow();
        /// <summary>
        /// Re-applying every frame makes master or SE volume changes take effect while the movie
        /// plays.
        /// </summary>
        void Update() => ApplyNow();

        public void ApplyNow()
        {
            if (VP == null) return;

            if (ForceNoneMode)
            {
                if (VP.audioOutputMode != UnityEngine.Video.VideoAudioOutputMode.None)
                {
                    VP.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.None;
                    VP.SetDirectAudioVolume(0, 0f);
                }
                return;
            }

            // For example, a clip volume of 0.8 with master 1.0 and SE 0.5 gives 0.4.
            float eff = ComputeEffectiveMovieVolume(MovieClipVolume);

            // Volumes at or below 0.0001 switch the output mode to None rather than playing at
            // near-zero volume.
            if (eff <= 0.0001f)
            {
                VP.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.None;
                VP.SetDirectAudioVolume(0, 0f);
                _lastEff = 0f;
                return;
            }

            if (VP.audioOutputMode != UnityEngine.Video.VideoAudioOutputMode.Direct)
                VP.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.Direct;

            VP.SetDirectAudioVolume(0, eff);
            _lastEff = eff;
        }
    }

    /// <summary>
    /// Result of ResolveClipAndPath; dir and baseName are handed to MovieInputController for
    /// numbered switching.
    /// </summary>
    struct ResolvedClip
    {
        public VideoClip clip;
        public string dir;
        public string baseName;
    }

    static void DoStart(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        string targetName = DefaultTarget;
        // Arguments are Arg2 clip, Arg3 speed (default 1.0), Arg4 loop, Arg5 covering (both
        // default TRUE) and Arg6 clip volume (default 1, clamped to 0 to 1).
        string clipSpec   = GetArgOr(cmd, 2, null);
        float rate        = ParseFloat(GetArgOr(cmd, 3, "1.0"), 1f);
        bool loop         = ParseBool(GetArgOr(cmd, 4, "TRUE"), true);
        bool covering     = ParseBool(GetArgOr(cmd, 5, "TRUE"), true);

        float movieVol = Mathf.Clamp01(ParseFloat(GetArgOr(cmd, 6, null), 1f));

        if (string.IsNullOrEmpty(clipSpec))
        {
            Debug.LogError("[MovieStart] Arg2(clip) が未指定です");
            return;
        }

        // Any failure below logs an error and returns before the clip is set or the target is
        // activated.
        var root = FindOrCreateTarget(engine, targetName);
        if (root == null)
        {
            Debug.LogError($"[MovieStart] target '{targetName}' が見つかりません");
            return;
        }

        var vp = root.GetComponentInChildren<VideoPlayer>(true);
        if (vp == null)
        {
            Debug.LogError("[MovieStart] VideoPlayer が見つかりません");
            return;
        }

        var canvas = root.GetComponentInParent<Canvas>(true)
                     ?? root.GetComponentInChildren<Canvas>(true);
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            // Higher sorting orders draw on top, so covering true sorts at 400 and false at 1200.
            canvas.sortingOrder = covering ? 400 : 1200;
        }

        // If the clip fails to load, the canvas sorting change above remains.
        var resolved = ResolveClipAndPath(clipSpec);
        if (resolved.clip == null)
        {
            Debug.LogError($"[MovieStart] クリップが読み込めませんでした: {clipSpec}");
            return;
        }

        // 再生設定
        vp.playOnAwake = true;
        vp.waitForFirstFrame = true;
        vp.skipOnDrop = true;
        vp.isLooping = loop;
        vp.clip = resolved.clip;

        // 追加前の音量処理（物理無音クリップ対策）
        var follower = EnsureVolumeFollower(root, vp);
        follower.MovieClipVolume = movieVol;

        if (movieVol <= 0.0001f)
        {
            follower.ForceNoneMode = true;
            vp.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.None;
            vp.SetDirectAudioVolume(0, 0f);
        }
        else
        {
            follower.ForceNoneMode = false;
            vp.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.Direct;
            vp.EnableAudioTrack(0, true);
        }
        follower.ApplyNow();

        // ★ここ：アクティブな間だけ有効のコントローラを常に持たせる
        var controller = EnsureInputController(root, vp);
        controller.ResourceDir = resolved.dir;
        controller.BaseName = resolved.baseName;
        controller.LoopSetting = loop;

        // The image stays hidden until CoStart has prepared the clip and re-enables it.
        var raw = root.GetComponentInChildren<RawImage>(true);
        if (raw) raw.enabled = false;

        root.SetActive(true);
        // The coroutine runs on the engine's component rather than on the target object.
        engine.StartCoroutine(CoStart(vp, speed: rate, raw: raw));

        // ★ここ：再生中フラグを true に
        TrySetBool(engine, "Param_ムービー再生中", true);

        // UI同期（既存処理なので残し）
        var ui = Object.FindObjectOfType<ToggleMovieImage>();
        if (ui) ui.Restore();
    }

    /// <summary>
    /// The requested speed is applied after Play; a rate of 0 starts the movie paused.
    /// </summary>
    static IEnumerator CoStart(VideoPlayer vp, float speed, RawImage raw)
    {
        vp.Prepare();
        while (!vp.isPrepared) yield return null;

        if (raw) raw.enabled = true;
        vp.Play();
        vp.playbackSpeed = speed;
    }

    static void DoStop(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        // Stopping disables both helper components and clears BaseName, so the next MovieStart
        // configures them fresh.
        if (!TryGetTarget(DefaultTarget, out var go, out var vp, out var raw)) return;

        vp.Stop();
        vp.clip = null;
        if (raw) raw.enabled = false;

        var follower = go.GetComponentInChildren<MovieVolumeFollower>(true);
        if (follower) follower.enabled = false;

        // ★追加：停止時は入力コントローラも off（キーを必ず止める）
        var ctrl = go.GetComponentInChildren<MovieInputController>(true);
        if (ctrl)
        {
            ctrl.enabled = false;
            ctrl.BaseName = "";
        }

        go.SetActive(false);

        // ★ここ：MovieStop も false を確定
        TrySetBool(engine, "Param_ムービー再生中", false);
    }

    static void DoPause(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        if (!TryGetTarget(DefaultTarget, out var go, out var vp, out var raw)) return;
        // Pausing only zeroes the speed; the player keeps its clip and playing state.
        vp.playbackSpeed = 0f;
    }

    static void DoResume(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        string targetName = DefaultTarget;
        // Arg2 is the speed to resume at, defaulting to 1.0; Play is called only if the player has
        // stopped.
        float rate = ParseFloat(GetArgOr(cmd, 2, "1.0"), 1f);

        if (!TryGetTarget(targetName, out var go, out var vp, out var raw)) return;
        if (!vp.isPlaying) vp.Play();
        vp.playbackSpeed = rate;
    }

    static void DoSpeed(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        string targetName = DefaultTarget;
        // Unlike the key controls, this speed is not clamped, and a rate of 0 acts as a pause.
        float rate = ParseFloat(GetArgOr(cmd, 2, "1.0"), 1f);
        if (!TryGetTarget(targetName, out var go, out var vp, out var raw)) return;
        vp.playbackSpeed = rate;

        var ui = Object.FindObjectOfType<ToggleMovieImage>();
        if (ui) ui.UpdateSpeedLabel(rate);
    }

    static void DoVolume(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        string targetName = DefaultTarget;
        // Arg2 is the new clip volume, clamped to 0 to 1 and defaulting to 1.0, applied with the
        // same steps as in DoStart.
        float movieVol = Mathf.Clamp01(ParseFloat(GetArgOr(cmd, 2, "1.0"), 1f));

        if (!TryGetTarget(targetName, out var go, out var vp, out var raw)) return;

        var follower = EnsureVolumeFollower(go, vp);
        follower.MovieClipVolume = movieVol;

        const float eps = 0.0001f;
        if (movieVol <= eps)
        {
            follower.ForceNoneMode = true;
            vp.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.None;
            vp.SetDirectAudioVolume(0, 0f);
            return;
        }

        follower.ForceNoneMode = false;
        if (vp.audioOutputMode != UnityEngine.Video.VideoAudioOutputMode.Direct)
        {
            vp.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.Direct;
            // Audio track 0 is re-enabled only when the mode changes back to Direct.
            vp.EnableAudioTrack(0, true);
        }
        follower.ApplyNow();
    }

    static MovieInputController EnsureInputController(GameObject targetRoot, VideoPlayer vp)
    {
        // An existing controller anywhere under the root is reused and re-enabled; a new one goes
        // on the VideoPlayer's own object.
        var ctrl = targetRoot.GetComponentInChildren<MovieInputController>(true);
        if (ctrl == null)
        {
            ctrl = vp.gameObject.AddComponent<MovieInputController>();
            ctrl.VP = vp;
        }
        else
        {
            ctrl.enabled = true;
            ctrl.VP = vp;
        }

        if (string.IsNullOrEmpty(ctrl.ResourceDir))
            ctrl.ResourceDir = "TS/Movie";

        return ctrl;
    }

    /// <summary>
    /// 選択中ムービーの有効化された音量に、SEボリューム（MasterVolume × SeVolume）を連動させる。
    /// </summary>
    static MovieVolumeFollower EnsureVolumeFollower(GameObject targetRoot, VideoPlayer vp)
    {
        // Reuses any follower under the root and re-enables it, since DoStop disables it;
        // otherwise one is added beside the VideoPlayer.
        var f = targetRoot.GetComponentInChildren<MovieVolumeFollower>(true);
        if (f == null)
        {
            f = vp.gameObject.AddComponent<MovieVolumeFollower>();
            f.VP = vp;
        }
        else
        {
            f.enabled = true;
            f.VP = vp;
        }
        return f;
    }

    // 非アクティブ子も必ず拾って、明示的にシーン内のものか検証
    static GameObject FindInSceneIncludingInactive(string name)
    {
        // Inactive objects are included, and the first name match is returned; with several
        // matches, which one is found depends on the unsorted order.
        var all = Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var t in all)
        {
            var go = t.gameObject;
            // Objects outside any scene, such as loaded prefab assets, have an invalid scene and
            // are skipped.
            if (!go.scene.IsValid()) continue; // プロジェクト内アセット等を除外
            if (go.name == name) return go;
        }
        return null;
    }

    static bool TryGetTarget(string name, out GameObject go, out VideoPlayer vp, out RawImage raw)
    {
        go = FindInSceneIncludingInactive(name);
        // The out values are filled even when false is returned, and raw may be null even when
        // true is returned.
        vp = go ? go.GetComponentInChildren<VideoPlayer>(true) : null;
        raw = go ? go.GetComponentInChildren<RawImage>(true) : null;

        if (go == null)
        {
            Debug.LogError($"[Movie] target '{name}' が見つかりません");
            return false;
        }
        if (vp == null)
        {
            Debug.LogError($"[Movie] target '{name}' に VideoPlayer がありません");
            return false;
        }
        return true;
    }

    /// <summary>
    /// 指定名のムービーターゲットを返す。
    /// シーンに存在していればそれを、無ければ Resources/TS/Prefabs/<name> からインスタンス化する。
    /// </summary>
    static GameObject FindOrCreateTarget(AdvEngine engine, string name)
    {
        var go = FindInSceneIncludingInactive(name);
        if (go) return go;

        var prefab = Resources.Load<GameObject>($"TS/Prefabs/{name}");
        // Falls back to a prefab of that name at the Resources root.
        if (prefab == null) prefab = Resources.Load<GameObject>(name);

        if (prefab)
        {
            go = Object.Instantiate(prefab);
            // Instantiate appends "(Clone)" to the name, so it is renamed to keep later name
            // lookups working.
            go.name = name;
            return go;
        }

        return null;
    }

    /// <summary>
    /// 指定仕様のムービーを解決し、解決後のディレクトリとベース名を返す。
    ///  - "res:" で始まる場合：それ以降を Resources のパスとして扱う（例: res:TS/Movie/BIGout.webm）
    ///      → dir は末尾のファイル名を除いた部分（例: TS/Movie）, baseName はファイル名（拡張子なし）
    ///  - それ以外の場合（サブフォルダ込みの名前）
    ///      例1: Comp2.mp4          → TS/Movie/Comp2 を試す（無ければ直接 Resources/Comp2）
    ///      例2: Sub1/Comp2         → Resources/TS/Movie/Sub1/Comp2 を試す（無ければ直接 Resources/Sub1/Comp2）
    ///      → dir は直接ロードした場合にスラッシュを含むならその位置まで、含まなければ既定 "TS/Movie"
    /// </summary>
    static ResolvedClip ResolveClipAndPath(string spec)
    {
        // Resources のパスは拡張子を含まない
        spec = System.IO.Path.ChangeExtension(spec, null);

        // With no slash, for example "res:Clip05", dir is empty and baseName is "Clip05";
        // TrySwitchClip then uses its default "TS/Movie" folder.
        if (spec.StartsWith("res:", System.StringComparison.OrdinalIgnoreCase))
        {
            string path = spec.Substring(4);
            var c = Resources.Load<VideoClip>(path);

            // dir / baseName を導出
            int lastSlash = path.LastIndexOf('/');
            string d = (lastSlash >= 0) ? path.Substring(0, lastSlash) : "";
            string b = (lastSlash >= 0) ? path.Substring(lastSlash + 1) : path;
            return new ResolvedClip { clip = c, dir = d, baseName = b };
        }

        // 既定ディレクトリ優先
        var c1 = Resources.Load<VideoClip>($"TS/Movie/{spec}");
        if (c1 != null)
        {
            return new ResolvedClip { clip = c1, dir = "TS/Movie", baseName = spec };
        }

        // 直接ロードを試行
        var c2 = Resources.Load<VideoClip>(spec);

        string d2 = "";
        string b2 = spec;
        int lastSlash2 = spec.LastIndexOf('/');
        if (lastSlash2 >= 0)
        {
            d2 = spec.Substring(0, lastSlash2); // 例: "Sub1/Comp2" → "Sub1"
            b2 = spec.Substring(lastSlash2 + 1); // 例: "Comp2"
        }

        // dir は基本 "TS/Movie" を期待するが、直接ロード時はスラッシュ有無で扱いを変える
        string dirFinal = string.IsNullOrEmpty(d2) ? "TS/Movie" : d2;

        return new ResolvedClip { clip = c2, dir = dirFinal, baseName = b2 };
    }

    static string GetArgOr(AdvCommandSendMessage cmd, int oneBasedIndex, string def)
    {
        try
        {
            // Column names are offset from Arg1, so index 2 maps to Arg2; an empty cell or any
            // exception yields the default.
            var col = AdvColumnName.Arg1 + (oneBasedIndex - 1);
            var s = cmd.ParseCellOptional<string>(col, def);
            return string.IsNullOrEmpty(s) ? def : s;
        }
        catch
        {
            return def;
        }
    }

    static float ParseFloat(string s, float def)
    {
        if (string.IsNullOrEmpty(s)) return def;

        s = s.Trim();
        // ".5" becomes "0.5" and "-.5" becomes "-0.5" before parsing.
        if (s.StartsWith(".")) s = "0" + s;
        if (s.StartsWith("-.")) s = s.Replace("-.", "-0.");

        // Invariant culture is tried first and the current culture second; text that neither
        // accepts returns the default.
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return v;
        if (float.TryParse(s, out v)) return v;

        return def;
    }

    static bool ParseBool(string s, bool def)
    {
        if (string.IsNullOrEmpty(s)) return def;

        s = s.Trim().ToUpperInvariant();
        // Only these tokens are recognised, in any case; anything else returns the default.
        if (s == "TRUE" || s == "1" || s == "ON") return true;
        if (s == "FALSE" || s == "0" || s == "OFF") return false;

        return def;
    }

    static void TrySetBool(AdvEngine engine, string key, bool value)
    {
        // Any error from setting the parameter is swallowed, so a missing parameter does not stop
        // the command.
        try { engine.Param.TrySetParameter(key, value); } catch { }
    }

    static float GetMasterSeProduct()
    {
        try
        {
            var sm = SoundManager.GetInstance();
            // With no SoundManager, or if it throws, the factor is 1 and only the clip volume
            // applies.
            if (sm == null) return 1f;
            float master = Mathf.Clamp01(sm.MasterVolume);
            float se = Mathf.Clamp01(sm.SeVolume);
            return master * se;
        }
        catch { return 1f; }
    }

    static float ComputeEffectiveMovieVolume(float movieClipVolume)
    {
        return Mathf.Clamp01(movieClipVolume) * GetMasterSeProduct();
    }
}
