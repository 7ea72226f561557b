/*
 * A persistent singleton that turns test flags into static events for other code to act on.
 * Setting ForceStageComplete or ForceSuicide to true clears the other flag and, once the startup
 * delay has passed, raises the matching event at once. A flag set before then is held until
 * InitializeAfterDelay marks the manager ready and raises the pending event, with stage clear
 * taking precedence. AddMoney passes an amount to OnAddMoney listeners, or deposits it into the
 * "gold" currency save itself when nobody is subscribed.
 */
using System;
using System.Collections;
using JalreTor;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// ステージテストゲーム用のチートシステム
    /// 特定フラグを立てることで
    /// ステージの完全クリアまたは自殺を実行可能
    /// </summary>
    public class CheatManager : MonoBehaviour
    {
        // チートフラグ
        [Header("Cheat Flags")]
        [SerializeField] private bool forceStageComplete = false;
        /// <summary>
        /// The property setters keep this flag and forceStageComplete from both being true, but
        /// Inspector edits write the fields directly and skip that rule and the events.
        /// </summary>
        [SerializeField] private bool forceSuicide = false;
        
        [Header("Money Cheat")]
        [SerializeField] private int moneyToAdd = 10000;
        
        [Header("Initialization")]
        [SerializeField] private float initializationDelay = 1f;
        
        private bool isInitialized = false;
        
        /// <summary>
        /// シングルトンパターン
        /// </summary>
        public static CheatManager Instance { get; private set; }
        
        /// <summary>
        /// チートイベント: ステージクリア強制実行
        /// </summary>
        public static event Action OnForceStageComplete;
        
        /// <summary>
        /// チートイベント: 自殺強制実行
        /// </summary>
        public static event Action OnForceSuicide;
        
        /// <summary>
        /// チートイベント: 金銭追加
        /// </summary>
        public static event Action<int> OnAddMoney;
        
        /// <summary>
        /// ステージ完全クリアフラグ
        /// </summary>
        public bool ForceStageComplete
        {
            get { return forceStageComplete; }
            set 
            {
                Debug.Log($"=== CheatManager.ForceStageComplete setter 呼び出し ===");
                Debug.Log($"設定値: {value}, 現在値: {forceStageComplete}");
                Debug.Log($"forceSuicide: {forceSuicide}, isInitialized: {isInitialized}");
                
                // The other flag is cleared only when turning this one on; assigning false leaves
                // it as it is.
                if (value && forceSuicide)
                {
                    // 排他的制御
                    Debug.Log("forceSuicideをfalseに設定（排他的制御）");
                    forceSuicide = false;
                }
                forceStageComplete = value;
                
                // フラグがtrueに変更された場合、直接イベントを発火
                if (value && isInitialized)
                {
                    Debug.Log("ForceStageCompleteイベントを発火します");
                    // The current value is not compared, so each assignment of true raises the
                    // event again, even if the flag was already true.
                    OnForceStageComplete?.Invoke();
                    
                    // This count is used only for the log and is 0 when nobody is subscribed.
                    var subscriberCount = OnForceStageComplete?.GetInvocationList()?.Length ?? 0;
                    Debug.Log($"OnForceStageCompleteの購読者数: {subscriberCount}");
                }
                else if (value && !isInitialized)
                {
                    Debug.Log("初期化未完了のため、イベント発火を遅延します");
                }
                else
                {
                    Debug.Log("値がfalseまたは既にfalseのため、イベントは発火されません");
                }
            }
        }
        
        /// <summary>
        /// 自殺強制フラグ
        /// </summary>
        public bool ForceSuicide
        {
            get { return forceSuicide; }
            set 
            { 
                if (value && forceStageComplete)
                {
                    // 排他的制御
                    forceStageComplete = false;
                }
                forceSuicide = value;
                
                // フラグがtrueに変更された場合、直接イベントを発火
                if (value && isInitialized)
                {
                    // Same rules as ForceStageComplete: the other flag is cleared only on true,
                    // and the event fires only after initialization.
                    OnForceSuicide?.Invoke();
                }
            }
        }
        
        /// <summary>
        /// 追加金銭量
        /// </summary>
        public int MoneyToAdd
        {
            get { return moneyToAdd; }
            // Negative values are stored as 0, e.g. -500 becomes 0, which makes the parameterless
            // AddMoney do nothing.
            set { moneyToAdd = Mathf.Max(0, value); }
        }
        
        /// <summary>
        /// 初期化完了フラグ
        /// </summary>
        public bool IsInitialized => isInitialized;

        private void Awake()
        {
            // The first instance persists across scene loads; any later copy destroys its whole
            // GameObject, including other components on it.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                
                // 遅延初期化を開始
                StartCoroutine(InitializeAfterDelay());
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        /// <summary>
        /// 指定時間後に初期化完了とし、必要なら遅延イベント発火
        /// </summary>
        private IEnumerator InitializeAfterDelay()
        {
            // WaitForSeconds runs on scaled time, so with a timeScale of 0 initialization does not
            // complete.
            yield return new WaitForSeconds(initializationDelay);
            isInitialized = true;
            
            Debug.Log("CheatManager: Initialization completed");
            
            // 遅延処理されたチートフラグがある場合、イベント発火
            if (forceStageComplete)
            {
                Debug.Log("CheatManager: Triggering delayed ForceStageComplete event");
                OnForceStageComplete?.Invoke();
            }
            else if (forceSuicide)
            {
                Debug.Log("CheatManager: Triggering delayed ForceSuicide event");
                OnForceSuicide?.Invoke();
            }
        }

        /// <summary>
        /// 金銭追加を実行（Inspectorで設定した値を使用）
        /// </summary>
        public void AddMoney()
        {
            if (moneyToAdd > 0)
            {
                // A listener (GameCheatController) deposits and saves; without one, deposit here.
                if (OnAddMoney != null)
                {
                    OnAddMoney(moneyToAdd);
                }
                else
                {
                    GameController.SaveManager.GetSave<CurrencySave>("gold").Deposit(moneyToAdd);
                }
            }
        }
        
        /// <summary>
        /// 指定した金額を追加
        /// </summary>
        /// <param name="amount">追加する金額</param>
        public void AddMoney(int amount)
        {
            // Zero or negative amounts are ignored without any log or event.
            if (amount > 0)
            {
                if (OnAddMoney != null)
                {
                    OnAddMoney(amount);
                }
                else
                {
                    GameController.SaveManager.GetSave<CurrencySave>("gold").Deposit(amount);
                }
            }
        }
        
        /// <summary>
        /// すべてのチートフラグをリセット
        /// </summary>
        public void ResetAllCheats()
        {
            // Fields are written directly, so no events fire, and moneyToAdd goes back to 10000
            // rather than to the value set in the Inspector.
            forceStageComplete = false;
            forceSuicide = false;
            moneyToAdd = 10000;
        }
        
        /// <summary>
        /// エディター専用: 初期化状態をリセットして再テスト
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void ResetInitialization()
        {
            // Because of the Conditional attribute, calls to this method are dropped unless
            // UNITY_EDITOR is defined; it restarts the full delay before flags fire again.
            isInitialized = false;
            StartCoroutine(InitializeAfterDelay());
        }
        
        /// <summary>
        /// エディター専用: チートフラグの状態をコンソールに出力
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void TestCheatFlags()
        {
            Debug.Log($"Force Stage Complete: {ForceStageComplete}");
            Debug.Log($"Force Suicide: {ForceSuicide}");
            Debug.Log($"Money To Add: {MoneyToAdd}");
            Debug.Log($"Is Initialized: {IsInitialized}");
        }
        
        /// <summary>
        /// エディター専用: 遅延処理されたイベントを手動で発火
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void ForceEventTrigger()
        {
            // Raises the held event without checking isInitialized, so it can be used before the
            // delay ends.
            if (forceStageComplete)
            {
                OnForceStageComplete?.Invoke();
            }
            else if (forceSuicide)
            {
                OnForceSuicide?.Invoke();
            }
        }
    }
}
