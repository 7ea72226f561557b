/*
 * Holds one character's configuration as a Unity-serializable object edited in the Inspector:
 * presentation assets and texts, unlock and availability settings, an optional starting ability,
 * and base stats. Every field is private and exposed only through a read-only property, so this
 * class gives no way to change a value after it is loaded. The Range, Min and TextArea attributes
 * only shape editing in the Inspector. They do not check values that reach the fields any other
 * way.
 */
using UnityEngine;

namespace JalreTor
{
    [System.Serializable]
    public class CharacterData
    {
        [SerializeField]
        [Tooltip("キャラクター番号")]
        private int id;
        [SerializeField]
        [Tooltip("キャラクターの表示名")]
        private string name;
        [SerializeField]
        [Tooltip("キャラクター解放に必要なコイン数")]
        private int cost;
        [SerializeField]
        [Tooltip("キャラクターの画像")]
        private Sprite imageCharacter;
        [SerializeField]
        [Tooltip("キャラクター名の画像")]
        private Sprite imageName;
        [SerializeField]
        [Tooltip("キャラクター選択画面で表示されるアイコン")]
        private Sprite icon;
        [SerializeField]
        [Tooltip("実際のキャラクタープレハブへの参照")]
        private GameObject prefab;

        [Header("音声")]
        [SerializeField]
        [Tooltip("キャラクター音声1（選択時）")]
        private AudioClip voice1;
        [SerializeField]
        [Tooltip("キャラクター音声2-1（LvUP）")]
        private AudioClip voice2;
        [SerializeField]
        [Tooltip("キャラクター音声2-2（LvUP）")]
        private AudioClip voice2_2;
        [SerializeField]
        [Tooltip("キャラクター音声3（被ダメージ）")]
        private AudioClip voice3;
        /// <summary>
        /// A new entry starts available and not product-only, because of these defaults.
        /// </summary>
        [Header("使用の可否")]
        [SerializeField]
        [Tooltip("使用可能のキャラかどうか")]
        private bool isAvailable = true;
        [SerializeField]
        [Tooltip("製品版のみ使用可能のキャラかどうか")]
        private bool productOnly;
        /// <summary>
        /// TextArea sets the height of the Inspector text box, not a length limit, so longer text
        /// is kept as entered.
        /// </summary>
        [SerializeField]
        [TextArea(2, 2)]
        [Tooltip("キャラクターの台詞（2行）")]
        private string lines;

        [SerializeField]
        [TextArea(4, 4)]
        [Tooltip("キャラクターの紹介文（4行）")]
        private string introduction;

        [SerializeField]
        [TextArea(1, 1)]
        [Tooltip("体験版限定の文章（1行）")]
        private string trialMessage;

        [Header("アビリティ")]
        [SerializeField]
        [Tooltip("このキャラクターが開始時にアビリティを持つかどうか")]
        private bool hasStartingAbility;
        [SerializeField]
        [Tooltip("開始時に所持するアビリティの種類")]
        private AbilityType startingAbility;
        /// <summary>
        /// The level is limited to 1 through 5 and defaults to 1. It keeps its value even while
        /// hasStartingAbility is false.
        /// </summary>
        [SerializeField]
        [Range(1, 5)]
        [Tooltip("開始時に所持するアビリティのレベル")]
        private int startingAbilityLevel = 1;

        /// <summary>
        /// baseHP and baseDamage have no initializer, so a fresh entry holds 0 until someone sets
        /// it in the Inspector.
        /// </summary>
        [Header("基本ステータス")]
        [SerializeField]
        [Tooltip("キャラクターの初期HP。アップグレードと倍率で最終値が決まります")]
        [Min(1)]
        private float baseHP;
        [SerializeField]
        [Tooltip("キャラクターの基本攻撃力。アビリティダメージの基準値になります")]
        [Min(1)]
        private float baseDamage;
        /// <summary>
        /// The defaults of 2 for speed and 0.75 for magnet radius sit inside the recommended ranges
        /// in their tooltips.
        /// </summary>
        [Header("移動・探索ステータス")]
        [SerializeField]
        [Tooltip("キャラクターの移動速度。高いほど素早く移動できます（推奨: 1.5～3.0）")]
        [Min(0.01f)]
        private float baseSpeed = 2f;
        [SerializeField]
        [Tooltip("アイテムを自動回収する範囲。大きいほど遠くのアイテムを取得できます（推奨: 0.5～1.2）")]
        [Min(0.1f)]
        private float baseMagnetRadius = 0.75f;

        [Header("成長ステータス")]
        [SerializeField]
        [Tooltip("経験値の獲得倍率。高いほど早くレベルアップします（推奨: 0.8～1.5）")]
        [Min(1)]
        private float baseXPMultiplier = 1f;
        [SerializeField]
        [Tooltip("ゴールドの獲得倍率。高いほど多くのコインを入手できます（推奨: 0.8～1.5）")]
        [Min(1)]
        private float baseGoldMultiplier = 1f;

        /// <summary>
        /// Range(0.1, 1) lets the Inspector set this multiplier to 1 or below, never above 1.
        /// </summary>
        [Header("戦闘ステータス")]
        [SerializeField]
        [Tooltip("アビリティのクールダウン倍率。小さいほどアビリティを頻繁に使用できます（推奨: 0.7～1.0）")]
        [Range(0.1f, 1f)]
        private float baseCooldownMultiplier = 1f;
        /// <summary>
        /// This is a whole-number percentage, not a fraction. For example, 25 stands for 25%, and
        /// the Inspector caps it at 50.
        /// </summary>
        [SerializeField]
        [Tooltip("受けるダメージの軽減率（％）。高いほど敵からのダメージが少なくなります（推奨: 0～25）")]
        [Range(0, 50)]
        private int baseDamageReductionPercent;

        [Header("アビリティ強化ステータス")]
        [SerializeField]
        [Tooltip("発射物の速度倍率。高いほど弾が早く飛びます（推奨: 0.8～1.5）")]
        [Min(1)]
        private float baseProjectileSpeedMultiplier = 1f;
        [SerializeField]
        [Tooltip("アビリティエフェクトのサイズ倍率。大きいほど攻撃範囲が広がります（推奨: 0.8～1.3）")]
        [Min(1)]
        private float baseSizeMultiplier = 1f;
        [SerializeField]
        [Tooltip("アビリティエフェクトの持続時間倍率。長いほどエフェクトが長く残ります（推奨: 0.8～1.5）")]
        [Min(1)]
        private float baseDurationMultiplier = 1f;

        /// <summary>
        /// These getters return the stored references directly, so every caller shares the same
        /// Sprite, AudioClip and prefab objects.
        /// </summary>
        public int Id => id;
        public string Name => name;
        public int Cost => cost;
        public string Lines => lines;
        public string Introduction => introduction;
        public string TrialMessage => trialMessage;
        public Sprite ImageCharacter => imageCharacter;
        public Sprite ImageName => imageName;
        public Sprite Icon => icon;
        public GameObject Prefab => prefab;
        public AudioClip Voice1 => voice1;
        public AudioClip Voice2 => voice2;
        public AudioClip Voice2_2 => voice2_2;
        public AudioClip Voice3 => voice3;
        public bool IsAvailable => isAvailable;
        public bool ProductOnly => productOnly;

        /// <summary>
        /// The stat getters return the base values exactly as stored, with no scaling applied here.
        /// </summary>
        public bool HasStartingAbility => hasStartingAbility;
        public AbilityType StartingAbility => startingAbility;
        public int StartingAbilityLevel => startingAbilityLevel;
        public float BaseHP => baseHP;
        public float BaseDamage => baseDamage;
        public float BaseSpeed => baseSpeed;
        public float BaseMagnetRadius => baseMagnetRadius;
        public float BaseXPMultiplier => baseXPMultiplier;
        public float BaseGoldMultiplier => baseGoldMultiplier;
        public float BaseCooldownMultiplier => baseCooldownMultiplier;
        public int BaseDamageReductionPercent => baseDamageReductionPercent;
        public float BaseProjectileSpeedMultiplier => baseProjectileSpeedMultiplier;
        public float BaseSizeMultiplier => baseSizeMultiplier;
        public float BaseDurationMultiplier => baseDurationMultiplier;
    }
}
