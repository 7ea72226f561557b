/*
 * Stores, as a Unity asset, a table of per-character standing portraits, videos, backgrounds,
 * frames and chroma-key values, and works out what to show for a character number in a normal,
 * damaged, death or level-up state. Every getter first calls GetCharacterData, which scans the
 * characters list for the first row with the requested number. The getters then check level-up,
 * then death, then damaged where that state exists, then the normal field. Sprite and scale
 * getters fall back to the asset-wide default fields when the character is missing or its slot is
 * empty; offset and alpha getters return fixed values instead. The context-menu methods read the
 * list, except for the sort, and write counts and warnings to the Unity console.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "Character Standing Database", menuName = "SVR/Character Standing Data")]
public class SVR_CharacterStandingData : ScriptableObject
{
    /// <summary>
    /// One state's chroma-key override. GetChromaKeySettings applies it only when both the owning
    /// row's useCustomChromaKey and this useCustomSettings are true. Otherwise the row's own chroma
    /// fields or the asset defaults are used.
    /// </summary>
    [System.Serializable]
    public class ChromaKeySettings
    {
        [Tooltip("この状態でカスタムクロマキー設定を使用するか")]
        public bool useCustomSettings = false;
        
        [Tooltip("クロマキー色")]
        public Color chromaKeyColor = new Color(0f, 1f, 0f, 1f);
        
        [Tooltip("しきい値")]
        [Range(0f, 1f)]
        public float threshold = 0.1f;
        
        [Tooltip("ぼかし範囲")]
        [Range(0f, 1f)]
        public float smoothness = 0.1f;
    }
    
    /// <summary>
    /// One row of the database, keyed by characterNumber. Nothing enforces unique numbers: lookups
    /// return the first matching row in list order, so a later row with the same number is never
    /// read by any getter.
    /// </summary>
    [System.Serializable]
    public class CharacterStanding
    {
        /// <summary>
        /// characterNumber is the key every getter receives. A row constructed in code starts at 1,
        /// so such rows collide until renumbered, which CheckForDuplicates reports.
        /// </summary>
        [Header("Character Info")]
        public int characterNumber = 1;
        /// <summary>
        /// CheckMissingData flags a row whose name is empty or still equals this default string.
        /// </summary>
        public string characterName = "Character";
        
        [Header("Standing Images")]
        [Tooltip("通常時の立ち絵")]
        public Sprite normalSprite;
        
        [Tooltip("ダメージ時の立ち絵")]
        public Sprite damagedSprite;
        
        [Tooltip("死亡時の立ち絵")]
        public Sprite deathSprite;
        
        [Tooltip("レベルアップ時の立ち絵（一時的な演出用）")]
        public Sprite levelUpSprite;
        
        [Header("Standing Video (Normal Only)")]
        [Tooltip("通常時の立ち絵動画（設定時は通常Spriteよりも優先されます）")]
        public VideoClip normalVideoClip;
        
        /// <summary>
        /// Read only through GetVideoSettings. ShowVideoSettingsStatistics treats any volume other
        /// than exactly 0.5 and any speed other than exactly 1 as customised, so these defaults
        /// double as the unchanged markers.
        /// </summary>
        [Header("Video Settings")]
        [Tooltip("動画をループ再生するか")]
        public bool loopVideo = true;
        
        [Tooltip("動画の音量（0-1）")]
        [Range(0f, 1f)]
        public float videoVolume = 0.5f;
        
        [Tooltip("動画の再生速度")]
        [Range(0.1f, 2f)]
        public float videoPlaybackSpeed = 1f;
        
        /// <summary>
        /// Zero marks all three video scales as unset, because GetVideoScale skips any value not
        /// above zero. For example, isLevelUp with levelUpVideoScale 0 and videoScale 1.5 returns
        /// 1.5; with videoScale also 0, the result comes from GetStandingImageScale.
        /// </summary>
        [Header("Video Display Settings")]
        [Tooltip("動画専用のスケール調整（0の場合は立ち絵スケールを使用）")]
        [Range(0f, 3f)]
        public float videoScale = 0f;
        
        [Tooltip("レベルアップ時の動画専用スケール調整（0の場合はvideoScaleまたは立ち絵スケールを使用）")]
        [Range(0f, 3f)]
        public float levelUpVideoScale = 0f;
        
        [Tooltip("死亡時の動画専用スケール調整（0の場合はvideoScaleまたは立ち絵スケールを使用）")]
        [Range(0f, 3f)]
        public float deathVideoScale = 0f;
        
        /// <summary>
        /// Unlike the scales, the video offsets have no unset marker. GetVideoOffset returns the
        /// state's own offset even when it is zero, so a death or level-up clip never inherits
        /// videoOffset.
        /// </summary>
        [Tooltip("動画専用の位置調整")]
        public Vector2 videoOffset = Vector2.zero;
        
        [Tooltip("レベルアップ時の動画専用位置調整")]
        public Vector2 levelUpVideoOffset = Vector2.zero;
        
        [Tooltip("死亡時の動画専用位置調整")]
        public Vector2 deathVideoOffset = Vector2.zero;
        
        /// <summary>
        /// The inspector range starts at 0.1, so a value set there always passes the
        /// greater-than-zero checks in GetStandingImageScale and wins over the asset default
        /// scales.
        /// </summary>
        [Header("Visual Settings")]
        [Tooltip("立ち絵のスケール調整")]
        [Range(0.1f, 2f)]
        public float standingImageScale = 1f;
        
        [Tooltip("立ち絵の位置調整")]
        public Vector2 standingImageOffset = Vector2.zero;
        
        /// <summary>
        /// GetBackgroundAlpha returns this for the normal and damaged states. Death and level-up
        /// use their own alpha fields further down, with no fallback to this one.
        /// </summary>
        [Tooltip("背景のアルファ値")]
        [Range(0f, 1f)]
        public float backgroundAlpha = 1f;
        
        /// <summary>
        /// Empty slots are allowed. GetBackgroundSprite moves on to the next candidate, ending at
        /// backgroundSprite and then the asset defaults.
        /// </summary>
        [Header("Background Images")]
        [Tooltip("このキャラクター専用の背景画像")]
        public Sprite backgroundSprite;
        
        [Tooltip("ダメージ時の背景画像（オプション）")]
        public Sprite damagedBackgroundSprite;
        
        [Tooltip("死亡時の背景画像（オプション）")]
        public Sprite deathBackgroundSprite;
        
        [Tooltip("レベルアップ時の背景画像（オプション）")]
        public Sprite levelUpBackgroundSprite;
        
        /// <summary>
        /// There is no damaged frame slot, so a damaged character is shown with frameSprite.
        /// </summary>
        [Header("Frame Images")]
        [Tooltip("このキャラクター専用の外枠画像")]
        public Sprite frameSprite;
        
        [Tooltip("死亡時の外枠画像（オプション）")]
        public Sprite deathFrameSprite;
        
        [Tooltip("レベルアップ時の外枠画像（オプション）")]
        public Sprite levelUpFrameSprite;
        
        /// <summary>
        /// Master switch for chroma keying. When it is false, GetChromaKeySettings returns the
        /// asset defaults and false, ignoring both these values and the state-specific settings
        /// further down.
        /// </summary>
        [Header("Chroma Key Settings")]
        [Tooltip("このキャラクター専用のクロマキー設定を使用するか")]
        public bool useCustomChromaKey = false;
        
        [Tooltip("クロマキー色（透明にする色）")]
        public Color chromaKeyColor = new Color(0f, 1f, 0f, 1f);
        
        [Tooltip("クロマキーのしきい値（0-1）")]
        [Range(0f, 1f)]
        public float chromaKeyThreshold = 0.1f;
        
        [Tooltip("クロマキーのぼかし範囲（0-1）")]
        [Range(0f, 1f)]
        public float chromaKeySmoothness = 0.1f;
        
        [Header("Level Up Settings")]
        [Tooltip("レベルアップ時の立ち絵スケール調整")]
        [Range(0.1f, 2f)]
        public float levelUpImageScale = 1f;
        
        /// <summary>
        /// Like the other state offsets, this is returned as-is by GetStandingImageOffset for
        /// level-up, even when it is zero.
        /// </summary>
        [Tooltip("レベルアップ時の立ち絵位置調整")]
        public Vector2 levelUpImageOffset = Vector2.zero;
        
        [Tooltip("レベルアップ時の背景アルファ値")]
        [Range(0f, 1f)]
        public float levelUpBackgroundAlpha = 1f;
        
        [Header("Death Settings")]
        [Tooltip("死亡時の立ち絵スケール調整")]
        [Range(0.1f, 2f)]
        public float deathImageScale = 1f;
        
        [Tooltip("死亡時の立ち絵位置調整")]
        public Vector2 deathImageOffset = Vector2.zero;
        
        /// <summary>
        /// The 0.7 default makes the death background partly transparent unless it is changed.
        /// </summary>
        [Tooltip("死亡時の背景アルファ値")]
        [Range(0f, 1f)]
        public float deathBackgroundAlpha = 0.7f;
        
        /// <summary>
        /// These are created inline, so a row built in code has an instance to read.
        /// GetChromaKeySettings, CheckMissingData and ShowChromaKeyStatistics read their
        /// useCustomSettings without null checks.
        /// </summary>
        [Header("State-Specific Chroma Key Settings")]
        [Tooltip("ダメージ時のクロマキー設定")]
        public ChromaKeySettings damagedChromaKey = new ChromaKeySettings();
        
        [Tooltip("死亡時のクロマキー設定")]
        public ChromaKeySettings deathChromaKey = new ChromaKeySettings();
        
        [Tooltip("レベルアップ時のクロマキー設定")]
        public ChromaKeySettings levelUpChromaKey = new ChromaKeySettings();
    }
    
    /// <summary>
    /// Every getter searches this list linearly. Order matters only when numbers repeat, and
    /// SortCharactersByNumber reorders it in place.
    /// </summary>
    [Header("Character Database")]
    [Tooltip("キャラクターデータのリスト")]
    public List<CharacterStanding> characters = new List<CharacterStanding>();
    
    /// <summary>
    /// These fallbacks are used when a character is missing or its own slot is empty. The level-up
    /// and death defaults are consulted only when the matching flag is passed; otherwise the normal
    /// defaults apply.
    /// </summary>
    [Header("Default Settings")]
    [Tooltip("デフォルト背景画像（キャラクター専用背景がない場合に使用）")]
    public Sprite defaultBackgroundSprite;
    
    [Tooltip("デフォルト外枠画像（キャラクター専用外枠がない場合に使用）")]
    public Sprite defaultFrameSprite;
    
    /// <summary>
    /// This is the final fallback of both GetStandingImageScale and GetVideoScale.
    /// </summary>
    [Tooltip("デフォルト立ち絵スケール")]
    [Range(0.1f, 2f)]
    public float defaultStandingScale = 0.9f;
    
    [Header("Default Level Up Settings")]
    [Tooltip("デフォルトレベルアップ時背景画像")]
    public Sprite defaultLevelUpBackgroundSprite;
    
    [Tooltip("デフォルトレベルアップ時外枠画像")]
    public Sprite defaultLevelUpFrameSprite;
    
    [Tooltip("デフォルトレベルアップ時立ち絵スケール")]
    [Range(0.1f, 2f)]
    public float defaultLevelUpScale = 1f;
    
    [Header("Default Death Settings")]
    [Tooltip("デフォルト死亡時背景画像")]
    public Sprite defaultDeathBackgroundSprite;
    
    [Tooltip("デフォルト死亡時外枠画像")]
    public Sprite defaultDeathFrameSprite;
    
    [Tooltip("デフォルト死亡時立ち絵スケール")]
    [Range(0.1f, 2f)]
    public float defaultDeathScale = 0.9f;
    
    /// <summary>
    /// GetVideoScale reaches these only when GetStandingImageScale yields zero or less, because the
    /// standing-scale step comes first.
    /// </summary>
    [Header("Default Video Settings")]
    [Tooltip("デフォルト動画スケール")]
    [Range(0.1f, 3f)]
    public float defaultVideoScale = 1f;
    
    [Tooltip("デフォルトレベルアップ時動画スケール")]
    [Range(0.1f, 3f)]
    public float defaultLevelUpVideoScale = 1f;
    
    [Tooltip("デフォルト死亡時動画スケール")]
    [Range(0.1f, 3f)]
    public float defaultDeathVideoScale = 1f;
    
    /// <summary>
    /// GetChromaKeySettings copies these into its out parameters before any other check, so callers
    /// receive them whenever it returns false.
    /// </summary>
    [Header("Default Chroma Key Settings")]
    [Tooltip("デフォルトクロマキー色")]
    public Color defaultChromaKeyColor = new Color(0f, 1f, 0f, 1f);
    
    [Tooltip("デフォルトしきい値")]
    [Range(0f, 1f)]
    public float defaultChromaKeyThreshold = 0.1f;
    
    [Tooltip("デフォルトぼかし範囲")]
    [Range(0f, 1f)]
    public float defaultChromaKeySmoothness = 0.1f;
    
    // キャラクター番号からデータを取得
    public CharacterStanding GetCharacterData(int characterNumber)
    {
        // List.Find returns the first row whose number matches, or null when none does. Every
        // other getter relies on that null to choose its fallback.
        return characters.Find(c => c.characterNumber == characterNumber);
    }
    
    // 立ち絵が動画かどうかを判定
    public bool HasNormalVideoClip(int characterNumber)
    {
        // Null-safe check paired with GetNormalVideoClip, so a caller can choose between video
        // playback and GetNormalSprite.
        var data = GetCharacterData(characterNumber);
        return data != null && data.normalVideoClip != null;
    }
    
    // 立ち絵動画データを取得
    public VideoClip GetNormalVideoClip(int characterNumber)
    {
        var data = GetCharacterData(characterNumber);
        // Returns null both for an unknown number and for a row without a clip.
        return data?.normalVideoClip;
    }
    
    // 立ち絵Spriteデータを取得（動画がない場合）
    public Sprite GetNormalSprite(int characterNumber)
    {
        var data = GetCharacterData(characterNumber);
        // A null result can mean an unknown number, a row with a video, or a row with no sprite.
        // HasNormalVideoClip or HasCharacterData can tell these apart.
        if (data == null) return null;
        
        // 動画が設定されている場合はSpriteを返さない
        if (data.normalVideoClip != null) return null;
        
        return data.normalSprite;
    }
    
    // 動画設定を取得
    public bool GetVideoSettings(int characterNumber, out bool loop, out float volume, out float playbackSpeed)
    {
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            loop = data.loopVideo;
            volume = data.videoVolume;
            playbackSpeed = data.videoPlaybackSpeed;
            return true;
        }
        
        // For an unknown number, the outs still get looping, 0.5 volume and speed 1, the same
        // values as the CharacterStanding field defaults. Callers can therefore use them without
        // checking the false result.
        loop = true;
        volume = 0.5f;
        playbackSpeed = 1f;
        return false;
    }
    
    // 動画専用のスケールを取得（状態別対応）
    public float GetVideoScale(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        // Checks run level-up, then death, then normal, so a call with both flags true prefers the
        // level-up scale when one is set.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            // 動画専用スケールが設定されている場合はそれを使用
            if (isLevelUp && data.levelUpVideoScale > 0f) return data.levelUpVideoScale;
            if (isDeath && data.deathVideoScale > 0f) return data.deathVideoScale;
            if (data.videoScale > 0f) return data.videoScale;
        }
        
        // 動画専用スケールが設定されていない場合は状態別立ち絵スケールを使用
        float standingScale = GetStandingImageScale(characterNumber, isDeath, isLevelUp);
        // For example, a row with no video scales, isDeath true and deathImageScale 0.8 returns
        // 0.8 here. Since GetStandingImageScale ends at defaultStandingScale, this step fails only
        // when that value or the chosen row scale is zero or less.
        if (standingScale > 0f) return standingScale;
        
        // デフォルトの動画スケール
        if (isLevelUp && defaultLevelUpVideoScale > 0f) return defaultLevelUpVideoScale;
        if (isDeath && defaultDeathVideoScale > 0f) return defaultDeathVideoScale;
        if (defaultVideoScale > 0f) return defaultVideoScale;
        
        return defaultStandingScale;
    }
    
    // 動画専用のオフセットを取得（状態別対応）
    public Vector2 GetVideoOffset(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        // Level-up wins over death when both flags are set. An unknown number gives a zero offset,
        // since there is no asset-wide default offset.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            if (isLevelUp) return data.levelUpVideoOffset;
            if (isDeath) return data.deathVideoOffset;
            return data.videoOffset;
        }
        return Vector2.zero;
    }
    
    // フレーム画像を取得（状態別対応）
    public Sprite GetFrameSprite(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        // There is no damaged flag, so a damaged character is handled as normal here.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            // レベルアップ時のフレーム
            if (isLevelUp && data.levelUpFrameSprite != null) return data.levelUpFrameSprite;
            
            // 死亡時のフレーム
            if (isDeath && data.deathFrameSprite != null) return data.deathFrameSprite;
            
            // 通常時のフレーム
            if (data.frameSprite != null) return data.frameSprite;
        }
        
        // デフォルトフレームを使用
        if (isLevelUp && defaultLevelUpFrameSprite != null) return defaultLevelUpFrameSprite;
        // For example, isDeath with deathFrameSprite empty but frameSprite set returns frameSprite
        // from the block above. The death and level-up default frames are used only when the
        // character is missing or has no frame of its own at all.
        if (isDeath && defaultDeathFrameSprite != null) return defaultDeathFrameSprite;
        
        return defaultFrameSprite;
    }
    
    // 背景画像を取得（状態別対応）
    public Sprite GetBackgroundSprite(int characterNumber, bool isDamaged = false, bool isDeath = false, bool isLevelUp = false)
    {
        // The damaged background is checked after death and level-up, and it also needs both of
        // those flags false, so it shows only in a purely damaged state. There is no default
        // damaged background, so an empty damaged slot falls through to backgroundSprite.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            // レベルアップ時の背景
            if (isLevelUp && data.levelUpBackgroundSprite != null) return data.levelUpBackgroundSprite;
            
            // 死亡時の背景
            if (isDeath && data.deathBackgroundSprite != null) return data.deathBackgroundSprite;
            
            // ダメージ時の背景
            if (isDamaged && !isDeath && !isLevelUp && data.damagedBackgroundSprite != null) 
                return data.damagedBackgroundSprite;
            
            // 通常時の背景
            if (data.backgroundSprite != null) return data.backgroundSprite;
        }
        
        // デフォルト背景を使用
        if (isLevelUp && defaultLevelUpBackgroundSprite != null) return defaultLevelUpBackgroundSprite;
        // As with frames, a character's own backgroundSprite is returned before any state default.
        if (isDeath && defaultDeathBackgroundSprite != null) return defaultDeathBackgroundSprite;
        
        return defaultBackgroundSprite;
    }
    
    // 立ち絵スケールを取得（画像用）
    public float GetStandingImageScale(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            // For example, isLevelUp with levelUpImageScale 1.3 returns 1.3. For an unknown number
            // with isDeath, the result is defaultDeathScale, which is 0.9 unless changed.
            if (isLevelUp && data.levelUpImageScale > 0f) return data.levelUpImageScale;
            if (isDeath && data.deathImageScale > 0f) return data.deathImageScale;
            if (data.standingImageScale > 0f) return data.standingImageScale;
        }
        
        // デフォルトスケールを使用
        if (isLevelUp && defaultLevelUpScale > 0f) return defaultLevelUpScale;
        if (isDeath && defaultDeathScale > 0f) return defaultDeathScale;
        return defaultStandingScale;
    }
    
    // 立ち絵オフセットを取得
    public Vector2 GetStandingImageOffset(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        // There is no zero check, so an unset state offset of zero means no shift rather than
        // inheriting standingImageOffset. An unknown number also gives zero.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            if (isLevelUp) return data.levelUpImageOffset;
            if (isDeath) return data.deathImageOffset;
            return data.standingImageOffset;
        }
        return Vector2.zero;
    }
    
    // 背景アルファ値を取得
    public float GetBackgroundAlpha(int characterNumber, bool isDeath = false, bool isLevelUp = false)
    {
        // Level-up beats death, and damaged uses the normal alpha. An unknown number gets fully
        // opaque 1.
        var data = GetCharacterData(characterNumber);
        if (data != null)
        {
            if (isLevelUp) return data.levelUpBackgroundAlpha;
            if (isDeath) return data.deathBackgroundAlpha;
            return data.backgroundAlpha;
        }
        return 1f;
    }
    
    // クロマキー設定を取得
    public bool GetChromaKeySettings(int characterNumber, out Color chromaKeyColor, out float threshold, out float smoothness, 
                                   bool isDamaged = false, bool isDeath = false, bool isLevelUp = false)
    {
        var data = GetCharacterData(characterNumber);
        // The outs are filled with the defaults first so that every return path has assigned them,
        // as out parameters require.
        chromaKeyColor = defaultChromaKeyColor;
        threshold = defaultChromaKeyThreshold;
        smoothness = defaultChromaKeySmoothness;
        
        if (data != null && data.useCustomChromaKey)
        {
            // The chain picks at most one state override: level-up, then death, then damaged. For
            // example, with isDamaged and isDeath both true, deathChromaKey off and
            // damagedChromaKey on, the damaged settings are chosen because the death branch fails
            // its flag check.
            ChromaKeySettings customSettings = null;
            
            // 状態別クロマキー設定をチェック
            if (isLevelUp && data.levelUpChromaKey.useCustomSettings)
            {
                customSettings = data.levelUpChromaKey;
            }
            else if (isDeath && data.deathChromaKey.useCustomSettings)
            {
                customSettings = data.deathChromaKey;
            }
            else if (isDamaged && data.damagedChromaKey.useCustomSettings)
            {
                customSettings = data.damagedChromaKey;
            }
            
            // 状態別設定があればそれを使用、なければ基本設定を使用
            if (customSettings != null)
            {
                chromaKeyColor = customSettings.chromaKeyColor;
                threshold = customSettings.threshold;
                smoothness = customSettings.smoothness;
            }
            else
            {
                chromaKeyColor = data.chromaKeyColor;
                threshold = data.chromaKeyThreshold;
                smoothness = data.chromaKeySmoothness;
            }
            // True means the values came from this row, either from a state override or from its
            // base chroma fields. False means the asset defaults were returned.
            return true;
        }
        
        return false;
    }
    
    // キャラクターがカスタムクロマキー設定を持っているかチェック
    public bool HasCustomChromaKeySettings(int characterNumber)
    {
        // Returns the same result as GetChromaKeySettings for the same number, without filling in
        // the colour values.
        var data = GetCharacterData(characterNumber);
        return data != null && data.useCustomChromaKey;
    }
    
    // レベルアップスプライトがあるかチェック
    public bool HasLevelUpSprite(int characterNumber)
    {
        var data = GetCharacterData(characterNumber);
        // Only reports presence. No getter here returns levelUpSprite, deathSprite or
        // damagedSprite, so callers read those through GetCharacterData.
        return data != null && data.levelUpSprite != null;
    }
    
    // すべてのキャラクター番号リストを取得
    public List<int> GetAllCharacterNumbers()
    {
        // Builds a new list in the current row order. A duplicate number appears once per row, and
        // an empty database yields an empty list.
        List<int> numbers = new List<int>();
        foreach (var character in characters)
        {
            numbers.Add(character.characterNumber);
        }
        return numbers;
    }
    
    // キャラクターデータが存在するかチェック
    public bool HasCharacterData(int characterNumber)
    {
        return GetCharacterData(characterNumber) != null;
    }
    
    // 死亡時立ち絵があるかチェック
    public bool HasDeathSprite(int characterNumber)
    {
        var data = GetCharacterData(characterNumber);
        return data != null && data.deathSprite != null;
    }
    
    // キャラクターリストをソート（キャラクター番号順）
    [ContextMenu("Sort Characters by Number")]
    public void SortCharactersByNumber()
    {
        // List.Sort is not stable, so rows sharing a number may swap places. That can change which
        // row GetCharacterData returns for that number.
        characters.Sort((a, b) => a.characterNumber.CompareTo(b.characterNumber));
    }
    
    // 重複キャラクター番号をチェック
    [ContextMenu("Check for Duplicates")]
    public void CheckForDuplicates()
    {
        // seen.Add returns false for a number already seen, so a number on k rows is listed k−1
        // times. For example, numbers 1, 2, 1, 1 log "1, 1".
        List<int> duplicates = new List<int>();
        HashSet<int> seen = new HashSet<int>();
        
        foreach (var character in characters)
        {
            if (!seen.Add(character.characterNumber))
            {
                duplicates.Add(character.characterNumber);
            }
        }
        
        if (duplicates.Count > 0)
        {
            Debug.LogWarning($"Duplicate character numbers found: {string.Join(", ", duplicates)}");
        }
        else
        {
            Debug.Log("No duplicate character numbers found.");
        }
    }
    
    // データベースの統計情報を表示
    [ContextMenu("Show Database Statistics")]
    public void ShowDatabaseStatistics()
    {
        // Each optional slot is counted independently across all rows, so one row can add to many
        // counters. Custom video scale counts only videoScale above zero, not the level-up or
        // death video scales.
        int totalCharacters = characters.Count;
        int charactersWithBackground = 0;
        int charactersWithFrame = 0;
        int charactersWithDamagedSprite = 0;
        int charactersWithDamagedBackground = 0;
        int charactersWithDeathSprite = 0;
        int charactersWithDeathBackground = 0;
        int charactersWithDeathFrame = 0;
        int charactersWithLevelUpSprite = 0;
        int charactersWithLevelUpBackground = 0;
        int charactersWithLevelUpFrame = 0;
        int charactersWithNormalVideo = 0;
        int charactersWithCustomVideoScale = 0;
        int charactersWithCustomChromaKey = 0;
        
        foreach (var character in characters)
        {
            if (character.backgroundSprite != null) charactersWithBackground++;
            if (character.frameSprite != null) charactersWithFrame++;
            if (character.damagedSprite != null) charactersWithDamagedSprite++;
            if (character.damagedBackgroundSprite != null) charactersWithDamagedBackground++;
            if (character.deathSprite != null) charactersWithDeathSprite++;
            if (character.deathBackgroundSprite != null) charactersWithDeathBackground++;
            if (character.deathFrameSprite != null) charactersWithDeathFrame++;
            if (character.levelUpSprite != null) charactersWithLevelUpSprite++;
            if (character.levelUpBackgroundSprite != null) charactersWithLevelUpBackground++;
            if (character.levelUpFrameSprite != null) charactersWithLevelUpFrame++;
            if (character.normalVideoClip != null) charactersWithNormalVideo++;
            if (character.videoScale > 0f) charactersWithCustomVideoScale++;
            if (character.useCustomChromaKey) charactersWithCustomChromaKey++;
        }
        
        Debug.Log($"=== Character Standing Database Statistics ===");
        Debug.Log($"Total Characters: {totalCharacters}");
        Debug.Log($"Characters with Background: {charactersWithBackground}");
        Debug.Log($"Characters with Frame: {charactersWithFrame}");
        Debug.Log($"Characters with Damaged Sprite: {charactersWithDamagedSprite}");
        Debug.Log($"Characters with Damaged Background: {charactersWithDamagedBackground}");
        Debug.Log($"Characters with Death Sprite: {charactersWithDeathSprite}");
        Debug.Log($"Characters with Death Background: {charactersWithDeathBackground}");
        Debug.Log($"Characters with Death Frame: {charactersWithDeathFrame}");
        Debug.Log($"Characters with Level Up Sprite: {charactersWithLevelUpSprite}");
        Debug.Log($"Characters with Level Up Background: {charactersWithLevelUpBackground}");
        Debug.Log($"Characters with Level Up Frame: {charactersWithLevelUpFrame}");
        Debug.Log($"Characters with Normal Video: {charactersWithNormalVideo}");
        Debug.Log($"Characters with Custom Video Scale: {charactersWithCustomVideoScale}");
        Debug.Log($"Characters with Custom Chroma Key: {charactersWithCustomChromaKey}");
        Debug.Log($"Default Background: {(defaultBackgroundSprite != null ? defaultBackgroundSprite.name : "None")}");
        Debug.Log($"Default Frame: {(defaultFrameSprite != null ? defaultFrameSprite.name : "None")}");
        Debug.Log($"Default Level Up Background: {(defaultLevelUpBackgroundSprite != null ? defaultLevelUpBackgroundSprite.name : "None")}");
        Debug.Log($"Default Level Up Frame: {(defaultLevelUpFrameSprite != null ? defaultLevelUpFrameSprite.name : "None")}");
        Debug.Log($"Default Death Background: {(defaultDeathBackgroundSprite != null ? defaultDeathBackgroundSprite.name : "None")}");
        Debug.Log($"Default Death Frame: {(defaultDeathFrameSprite != null ? defaultDeathFrameSprite.name : "None")}");
        Debug.Log($"Default Video Scale: {defaultVideoScale}");
        Debug.Log($"Default Level Up Video Scale: {defaultLevelUpVideoScale}");
        Debug.Log($"Default Death Video Scale: {defaultDeathVideoScale}");
        Debug.Log($"Default Chroma Key Color: {defaultChromaKeyColor}");
        Debug.Log($"Default Chroma Key Threshold: {defaultChromaKeyThreshold}");
        Debug.Log($"Default Chroma Key Smoothness: {defaultChromaKeySmoothness}");
    }
    
    // キャラクターデータの妥当性チェック
    [ContextMenu("Check Missing Data")]
    public void CheckMissingData()
    {
        List<int> missingNormalSprites = new List<int>();
        List<int> missingCharacterNames = new List<int>();
        List<int> missingDeathSprites = new List<int>();
        List<int> missingLevelUpSprites = new List<int>();
        List<int> videoOnlyCharacters = new List<int>();
        List<int> bothVideoAndSpriteCharacters = new List<int>();
        List<int> videoWithoutCustomScale = new List<int>();
        List<int> inconsistentChromaKey = new List<int>();
        
        foreach (var character in characters)
        {
            // hasSprite and hasVideo split rows four ways. Neither is reported as missing,
            // video-only is logged as plain information, and both is a warning because
            // GetNormalSprite hides the sprite. Sprite-only is not reported.
            bool hasSprite = character.normalSprite != null;
            bool hasVideo = character.normalVideoClip != null;
            
            // 立ち絵関連のチェック（動画または画像）
            if (!hasSprite && !hasVideo)
            {
                missingNormalSprites.Add(character.characterNumber);
            }
            
            // 動画のみのキャラクター（Spriteがない）
            if (hasVideo && !hasSprite)
            {
                videoOnlyCharacters.Add(character.characterNumber);
            }
            
            // 動画とSprite両方が設定されているキャラクター（警告）
            if (hasVideo && hasSprite)
            {
                bothVideoAndSpriteCharacters.Add(character.characterNumber);
            }
            
            // 動画があるが専用スケールが設定されていない（推奨設定）
            if (hasVideo && character.videoScale == 0f)
            {
                videoWithoutCustomScale.Add(character.characterNumber);
            }
            
            // クロマキー設定の整合性をチェック
            if (!character.useCustomChromaKey)
            {
                // 状態別設定があるのにカスタム設定がオフの場合
                bool hasStateSpecificSettings = 
                    character.damagedChromaKey.useCustomSettings || 
                    character.deathChromaKey.useCustomSettings || 
                    character.levelUpChromaKey.useCustomSettings;
                    
                // This mirrors GetChromaKeySettings, which ignores state overrides while the
                // master flag is off, so these rows have overrides that never take effect.
                if (hasStateSpecificSettings)
                {
                    inconsistentChromaKey.Add(character.characterNumber);
                }
            }
                
            // デフォルト名のキャラクターをチェック
            if (string.IsNullOrEmpty(character.characterName) || character.characterName == "Character")
            {
                missingCharacterNames.Add(character.characterNumber);
            }
            
            // 死亡時立ち絵がないキャラクターをチェック
            if (character.deathSprite == null)
            {
                missingDeathSprites.Add(character.characterNumber);
            }
            
            // レベルアップ時立ち絵がないキャラクターをチェック
            if (character.levelUpSprite == null)
            {
                missingLevelUpSprites.Add(character.characterNumber);
            }
        }
        
        if (missingNormalSprites.Count > 0)
        {
            Debug.LogWarning($"Characters missing normal sprites AND videos: {string.Join(", ", missingNormalSprites)}");
        }
        
        if (missingCharacterNames.Count > 0)
        {
            Debug.LogWarning($"Characters with default/missing names: {string.Join(", ", missingCharacterNames)}");
        }
        
        if (missingDeathSprites.Count > 0)
        {
            Debug.LogWarning($"Characters missing death sprites: {string.Join(", ", missingDeathSprites)}");
        } 
        
        if (missingLevelUpSprites.Count > 0)
        {
            Debug.LogWarning($"Characters missing level up sprites: {string.Join(", ", missingLevelUpSprites)}");
        } 
        
        if (videoOnlyCharacters.Count > 0)
        {
            Debug.Log($"Characters with video only (no normal sprite): {string.Join(", ", videoOnlyCharacters)}");
        }
        
        if (bothVideoAndSpriteCharacters.Count > 0)
        {
            Debug.LogWarning($"Characters with BOTH video and sprite (video will be prioritized): {string.Join(", ", bothVideoAndSpriteCharacters)}");
        }
        
        if (videoWithoutCustomScale.Count > 0)
        {
            Debug.LogWarning($"Characters with video but no custom video scale (will use sprite scale): {string.Join(", ", videoWithoutCustomScale)}");
        }
        
        if (inconsistentChromaKey.Count > 0)
        {
            Debug.LogWarning($"Characters with state-specific chroma key settings but 'Use Custom Chroma Key' is disabled: {string.Join(", ", inconsistentChromaKey)}");
        }
        
        // The all-clear message considers only normal visuals and names. Death, level-up, video
        // and chroma findings are logged separately and do not suppress it.
        if (missingNormalSprites.Count == 0 && missingCharacterNames.Count == 0)
        {
            Debug.Log("No missing essential data found. Database looks good!");
        }
        
        if (missingDeathSprites.Count == 0)
        {
            Debug.Log("All characters have death sprites configured!");
        }
        
        if (missingLevelUpSprites.Count == 0)
        {
            Debug.Log("All characters have level up sprites configured!");
        }
    }
    
    // 動画設定の統計を表示
    [ContextMenu("Show Video Settings Statistics")]
    public void ShowVideoSettingsStatistics()
    {
        int totalCharacters = characters.Count;
        int charactersWithVideo = 0;
        int charactersWithLoop = 0;
        int charactersWithCustomVolume = 0;
        int charactersWithCustomSpeed = 0;
        int charactersWithBothVideoAndSprite = 0;
        int charactersWithCustomScale = 0;
        int charactersWithLevelUpScale = 0;
        int charactersWithDeathScale = 0;
        int charactersWithVideoOffset = 0;
        
        foreach (var character in characters)
        {
            // Every counter after the video count is increased only inside this branch, so each
            // ratio below is out of the rows with a video. With none, the ratios print as 0/0 and
            // the extra message follows.
            if (character.normalVideoClip != null) 
            {
                charactersWithVideo++;
                
                if (character.loopVideo) charactersWithLoop++;
                if (character.videoVolume != 0.5f) charactersWithCustomVolume++;
                if (character.videoPlaybackSpeed != 1f) charactersWithCustomSpeed++;
                if (character.normalSprite != null) charactersWithBothVideoAndSprite++;
                if (character.videoScale > 0f) charactersWithCustomScale++;
                if (character.levelUpVideoScale > 0f) charactersWithLevelUpScale++;
                if (character.deathVideoScale > 0f) charactersWithDeathScale++;
                if (character.videoOffset != Vector2.zero) charactersWithVideoOffset++;
            }
        }
        
        Debug.Log($"=== Video Settings Statistics ===");
        Debug.Log($"Characters with Normal Video: {charactersWithVideo}/{totalCharacters}");
        Debug.Log($"Characters with Video Loop Enabled: {charactersWithLoop}/{charactersWithVideo}");
        Debug.Log($"Characters with Custom Video Volume: {charactersWithCustomVolume}/{charactersWithVideo}");
        Debug.Log($"Characters with Custom Playback Speed: {charactersWithCustomSpeed}/{charactersWithVideo}");
        Debug.Log($"Characters with Both Video AND Sprite: {charactersWithBothVideoAndSprite}/{charactersWithVideo}");
        Debug.Log($"Characters with Custom Video Scale: {charactersWithCustomScale}/{charactersWithVideo}");
        Debug.Log($"Characters with Level Up Video Scale: {charactersWithLevelUpScale}/{charactersWithVideo}");
        Debug.Log($"Characters with Death Video Scale: {charactersWithDeathScale}/{charactersWithVideo}");
        Debug.Log($"Characters with Video Offset: {charactersWithVideoOffset}/{charactersWithVideo}");
        
        if (charactersWithVideo == 0)
        {
            Debug.Log("No characters are using video clips for normal standing images.");
        }
    }
    
    // クロマキー設定の統計を表示
    [ContextMenu("Show Chroma Key Statistics")]
    public void ShowChromaKeyStatistics()
    {
        int totalCharacters = characters.Count;
        int charactersWithCustomChromaKey = 0;
        int charactersWithDamagedChromaKey = 0;
        int charactersWithDeathChromaKey = 0;
        int charactersWithLevelUpChromaKey = 0;
        
        foreach (var character in characters)
        {
            // State flags are counted whether or not useCustomChromaKey is on. These totals can
            // therefore include overrides that GetChromaKeySettings never applies;
            // CheckMissingData lists those rows.
            if (character.useCustomChromaKey) charactersWithCustomChromaKey++;
            if (character.damagedChromaKey.useCustomSettings) charactersWithDamagedChromaKey++;
            if (character.deathChromaKey.useCustomSettings) charactersWithDeathChromaKey++;
            if (character.levelUpChromaKey.useCustomSettings) charactersWithLevelUpChromaKey++;
        }
        
        Debug.Log($"=== Chroma Key Settings Statistics ===");
        Debug.Log($"Characters with Custom Chroma Key: {charactersWithCustomChromaKey}/{totalCharacters}");
        Debug.Log($"Characters with Damaged Chroma Key: {charactersWithDamagedChromaKey}/{totalCharacters}");
        Debug.Log($"Characters with Death Chroma Key: {charactersWithDeathChromaKey}/{totalCharacters}");
        Debug.Log($"Characters with Level Up Chroma Key: {charactersWithLevelUpChromaKey}/{totalCharacters}");
        Debug.Log($"Default Chroma Key Color: {defaultChromaKeyColor}");
        Debug.Log($"Default Threshold: {defaultChromaKeyThreshold}");
        Debug.Log($"Default Smoothness: {defaultChromaKeySmoothness}");
    }
}
