/*
 * Keeps one persistent upgrade manager that joins the static upgrade definitions in the serialized
 * database with per-player levels held in the "Upgrades Save" entry of the game's save manager.
 * Levels are loaded when the object wakes and again whenever the save manager reports a load, then
 * raised to each upgrade's DevStartLevel. Other code reaches it through the static Instance to
 * read levels, values and definitions, to advance a level, to total the gold spent, or to reset
 * all upgrades and refund that total into the "gold" currency save. A level of -1 marks an upgrade
 * as not acquired.
 */
using JalreTor.Abilities;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor.Upgrades
{
    public class UpgradesManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first manager to wake and null until then, which GetTotalSpentMoneyStatic
        /// checks for.
        /// </summary>
        private static UpgradesManager instance;
        public static UpgradesManager Instance => instance;

        [SerializeField] UpgradesDatabase database;
        UpgradesSave save;

        private void Awake()
        {
            // A later manager destroys itself before subscribing, so only the first one reacts to
            // save loads.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;

            DontDestroyOnLoad(this);

            // 監視
            GameController.SaveManager.OnSaveLoaded += OnSaveLoaded;

            // ロード済みならすぐ
            InitializeSave();
        }

        private void OnSaveLoaded()
        {
            InitializeSave();
        }

        void InitializeSave()
        {
            // save is assigned before the loop below because GetUpgradeLevel reads from it.
            save = GameController.SaveManager.GetSave<UpgradesSave>("Upgrades Save");
            save.Init();

            // devStartLevel をセーブに強制的に反映させる
            for (int i = 0; i < database.UpgradesCount; i++)
            {
                UpgradeData data = database.GetUpgrade(i);

                // This only raises levels. A saved level of 3 with DevStartLevel 1 stays 3, while
                // a saved -1 becomes 1.
                if (GetUpgradeLevel(data.UpgradeType) < data.DevStartLevel)
                {
                    save.SetUpgradeLevel(data.UpgradeType, data.DevStartLevel);
                }
            }
        }

        public void IncrementUpgradeLevel(UpgradeType upgradeType)
        {
            // Adds exactly one level, so the first purchase moves an upgrade from -1 to 0. The
            // upgrade's LevelsCount is not consulted here.
            var currentLevel = save.GetUpgradeLevel(upgradeType);
            save.SetUpgradeLevel(upgradeType, currentLevel + 1);
        }

        public int GetUpgradeLevel(UpgradeType upgradeType)
        {
            // DevStartLevel は InitializeSave で反映されているのでそのまま返す
            return save.GetUpgradeLevel(upgradeType);
        }

        public bool IsUpgradeAquired(UpgradeType upgradeType)
        {
            // Any level other than -1 counts as acquired, including 0.
            return save.GetUpgradeLevel(upgradeType) != -1;
        }

        public UpgradeData GetUpgradeData(UpgradeType upgradeType)
        {
            return database.GetUpgrade(upgradeType);
        }

        public float GetUpgadeValue(UpgradeType upgradeType)
        {
            var upgradeData = GetUpgradeData(upgradeType);
            var level = GetUpgradeLevel(upgradeType);

            // A negative level yields 0 instead of indexing the level table.
            if (level >= 0) return upgradeData.GetLevel(level).Value;
            else return 0;
        }

        // アップグレードに使った総額を計算
        public int GetTotalSpentMoney()
        {
            Debug.Log("=== GetTotalSpentMoney 計算開始 ===");
            int totalMoney = 0;

            if (database == null)
            {
                Debug.LogError("UpgradesDatabase が null です");
                return 0;
            }

            if (save == null)
            {
                Debug.LogError("UpgradesSave が null です");
                return 0;
            }

            Debug.Log($"アップグレード総数: {database.UpgradesCount}");

            for (int i = 0; i < database.UpgradesCount; i++)
            {
                UpgradeData upgradeData = database.GetUpgrade(i);
                int currentLevel = GetUpgradeLevel(upgradeData.UpgradeType);
                Debug.Log($"アップグレード {i}: タイプ={upgradeData.UpgradeType}, 現在レベル={currentLevel}, DevStartLevel={upgradeData.DevStartLevel}");

                // 各アップグレードの購入コストを累計
                // DevStartLevel の次のレベルから現在のレベルまでの各レベルのコストを合計
                int upgradeTotal = 0;
                // Clamping at -1 makes the loop start at level 0 at the lowest, and levels granted
                // by DevStartLevel are not counted. For example, DevStartLevel 1 with current
                // level 3 sums the costs of levels 2 and 3, while DevStartLevel -1 with current
                // level 2 sums levels 0, 1 and 2.
                int startLevel = Mathf.Max(upgradeData.DevStartLevel, -1);
                
                // 各レベルの累計コスト計算
                for (int level = startLevel + 1; level <= currentLevel; level++)
                {
                    // Levels outside the upgrade's level table are skipped rather than read.
                    if (level >= 0 && level < upgradeData.LevelsCount)
                    {
                        int levelCost = upgradeData.GetLevel(level).Cost;
                        upgradeTotal += levelCost;
                        Debug.Log($"  レベル {level}: コスト={levelCost}, 累計={upgradeTotal}");
                    }
                }
                
                totalMoney += upgradeTotal;
                Debug.Log($"  このアップグレードの総コスト: {upgradeTotal}, 全体累計: {totalMoney}");
            }

            Debug.Log($"=== GetTotalSpentMoney 計算完了: 総額={totalMoney} ===");
            return totalMoney;
        }

        // UpgradesManager からインスタンスを取得して計算
        public static int GetTotalSpentMoneyStatic()
        {
            Debug.Log("=== GetTotalSpentMoneyStatic 開始 ===");

            // Returns 0 when no manager has woken yet.
            if (instance != null)
            {
                Debug.Log("UpgradesManager instance が存在します");
                int result = instance.GetTotalSpentMoney();
                Debug.Log($"GetTotalSpentMoney() 結果: {result}");
                Debug.Log("=== GetTotalSpentMoneyStatic 完了 ===");
                return result;
            }

            Debug.LogWarning("UpgradesManager instance not found. Returning 0.");
            Debug.Log("=== GetTotalSpentMoneyStatic 完了（instance null） ===");
            return 0;
        }

        // アップグレードをリセットして返金
        public void ResetAllUpgrades()
        {
            // The total is measured before the reset, because afterwards every level equals
            // DevStartLevel and the sum would be 0.
            int spentAmount = GetTotalSpentMoney();

            for (int i = 0; i < database.UpgradesCount; i++)
            {
                UpgradeData upgradeData = database.GetUpgrade(i);
                // Resets to DevStartLevel rather than -1, which keeps the levels that
                // InitializeSave grants.
                save.SetUpgradeLevel(upgradeData.UpgradeType, upgradeData.DevStartLevel);
            }

            // ゴールドを返金
            if (spentAmount > 0)
            {
                // The sound plays only when an audio manager exists, but the deposit happens
                // either way.
                if (GameController.AudioManager != null)
                {
                    // The sound is identified by the hash of its name string.
                    int coinPickUpHash = ("Coin Pick Up").GetHashCode(); 
                    GameController.AudioManager.PlaySound(coinPickUpHash, 1.0f, 1.0f);
                }

                GameController.SaveManager.GetSave<CurrencySave>("gold").Deposit(spentAmount);
                Debug.Log($"Upgrades Reset: Refunded {spentAmount} gold");
            }

            // Persists both the reset levels and the refunded gold.
            GameController.SaveManager.Save(false);
        }

        private void OnDestroy()
        {
            if (GameController.SaveManager != null)
            {
                // Removes the handler added in Awake. Removing a handler that was never added, as
                // for a destroyed duplicate, has no effect.
                GameController.SaveManager.OnSaveLoaded -= OnSaveLoaded;
            }
        }
    }
}
