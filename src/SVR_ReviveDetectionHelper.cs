/*
 * Polls the player's health on a realtime timer and, on a dead-to-alive transition, calls
 * OnPlayerRevived on the standing image manager. Start finds the manager, PlayerBehavior and
 * HealthbarBehavior in the scene, disables itself if either of the first two is missing, then
 * starts the polling coroutine. Each tick reads health by reflection, decides death with
 * IsPlayerDead, and updates the shared wasPlayerDead flag. A health of -1 means the value could
 * not be read, and both the death test and the revive test handle it specially.
 */
using UnityEngine;
using JalreTor;

/// <summary>
/// JalreTorのプレイヤー復活検出ヘルパー
/// プレイヤーのヘルスを監視して復活を検出し、SVR_StandingImageManagerと連携
/// </summary>
public class SVR_ReviveDetectionHelper : MonoBehaviour
{
    [Header("References")]
    [Tooltip("立ち絵マネージャーの参照（自動検索も可能）")]
    public SVR_StandingImageManager standingImageManager;
    
    [Header("Detection Settings")]
    [Tooltip("復活検出を有効にする")]
    public bool enableReviveDetection = true;
    
    /// <summary>
    /// Measured in unscaled seconds, so polling continues when Time.timeScale is zero; the range
    /// allows from 2 to 20 checks per second.
    /// </summary>
    [Tooltip("ヘルス監視間隔（秒）")]
    [Range(0.05f, 0.5f)]
    public float healthCheckInterval = 0.1f;
    
    /// <summary>
    /// Compared directly with the raw value that reflection returns, with no scaling. Under the
    /// default 0.9, a reading of 0.5 keeps waiting and a reading of 50 passes.
    /// </summary>
    [Tooltip("復活検出のヘルス閾値")]
    [Range(0.1f, 1.0f)]
    public float reviveHealthThreshold = 0.9f;
    
    [Header("Debug Settings")]
    [Tooltip("デバッグログを表示する")]
    public bool enableDebugLog = true;
    
    // プライベートフィールド
    private bool wasPlayerDead = false;
    /// <summary>
    /// Written on every tick but read only by ShowMonitorStatus; it starts at the same -1 used for
    /// unreadable health.
    /// </summary>
    private float previousHealth = -1f;
    /// <summary>
    /// Null means no monitoring has been started through this component; SetReviveDetectionEnabled
    /// uses that to avoid running two loops.
    /// </summary>
    private Coroutine reviveMonitoringCoroutine;
    
    // JalreTorの関連オブジェクト
    private JalreTor.PlayerBehavior playerBehavior;
    /// <summary>
    /// May stay null, in which case health is read through PlayerBehavior and death falls back to
    /// the health value.
    /// </summary>
    private JalreTor.HealthbarBehavior healthbarBehavior;
    
    void Start()
    {
        // 立ち絵マネージャーの参照を取得
        if (standingImageManager == null)
        {
            // The scene is searched only when the inspector field is left empty.
            standingImageManager = FindObjectOfType<SVR_StandingImageManager>();
            if (standingImageManager == null)
            {
                Debug.LogError("SVR_ReviveDetectionHelper: SVR_StandingImageManager not found!");
                // Returning here skips StartCoroutine, so no monitoring ever begins for this
                // instance.
                enabled = false;
                return;
            }
        }
        
        // JalreTorのプレイヤー関連オブジェクトを取得
        playerBehavior = FindObjectOfType<JalreTor.PlayerBehavior>();
        if (playerBehavior == null)
        {
            Debug.LogError("SVR_ReviveDetectionHelper: PlayerBehavior not found!");
            enabled = false;
            return;
        }
        
        // HealthbarBehaviorの取得を試行（プレイヤーのヘルス監視用）
        healthbarBehavior = FindObjectOfType<JalreTor.HealthbarBehavior>();
        if (healthbarBehavior == null)
        {
            // Only a warning, because GetPlayerCurrentHealth can still try PlayerBehavior's
            // private healthbar field.
            Debug.LogWarning("SVR_ReviveDetectionHelper: HealthbarBehavior not found, using fallback health detection");
        }
        
        // 復活監視コルーチンを開始
        if (enableReviveDetection)
        {
            // If detection is off at Start, SetReviveDetectionEnabled(true) can start the loop
            // later.
            reviveMonitoringCoroutine = StartCoroutine(MonitorPlayerRevive());
            
            if (enableDebugLog)
            {
                Debug.Log("SVR_ReviveDetectionHelper: Revive monitoring started");
            }
        }
    }
    
    /// <summary>
    /// プレイヤーの復活を監視するコルーチン
    /// </summary>
    System.Collections.IEnumerator MonitorPlayerRevive()
    {
        // Runs until StopCoroutine is called on the stored handle or the object is destroyed.
        while (true)
        {
            if (playerBehavior != null)
            {
                // プレイヤーの現在のヘルスを取得（概算）
                float currentHealth = GetPlayerCurrentHealth();
                bool isDead = IsPlayerDead(currentHealth);
                
                // 復活検出: 前回死亡していて、今回健康に戻った場合（ヘルスが読めない-1のときは死亡フラグだけで判定）
                if (wasPlayerDead && !isDead && (currentHealth >= reviveHealthThreshold || currentHealth == -1f))
                {
                    // Example: a reading of 0 with isDead sets the flag; a later reading of 0.95
                    // passes the 0.9 threshold and notifies once. A reading of 0.5 matches neither
                    // branch, so the flag stays set until the threshold is reached. A reading of
                    // -1 with IsZero false counts as revived.
                    OnPlayerRevived();
                    wasPlayerDead = false;
                }
                // 死亡検出
                else if (!wasPlayerDead && isDead)
                {
                    // The flag is set only on the transition, so the log fires once per death.
                    wasPlayerDead = true;
                    if (enableDebugLog)
                    {
                        Debug.Log("SVR_ReviveDetectionHelper: Player death detected");
                    }
                }
                
                previousHealth = currentHealth;
            }
            
            // Realtime waiting keeps detection running while the game is paused by timeScale.
            yield return new WaitForSecondsRealtime(healthCheckInterval);
        }
    }
    
    /// <summary>
    /// プレイヤーが死亡しているかを判定（リフレクション使用）
    /// </summary>
    bool IsPlayerDead(float currentHealth)
    {
        // HealthbarBehaviorのIsZeroプロパティを使用
        if (healthbarBehavior != null)
        {
            try
            {
                System.Type healthbarType = healthbarBehavior.GetType();
                // Looked up by exact name as a public property and used only if it is a bool.
                // Otherwise, or if the getter throws, the health test below decides.
                var isZeroProperty = healthbarType.GetProperty("IsZero");
                if (isZeroProperty != null && isZeroProperty.PropertyType == typeof(bool))
                {
                    return (bool)isZeroProperty.GetValue(healthbarBehavior);
                }
            }
            catch (System.Exception e)
            {
                if (enableDebugLog)
                {
                    Debug.LogWarning("SVR_ReviveDetectionHelper: Failed to access IsZero property: " + e.Message);
                }
            }
        }
        
        // フォールバック: ヘルスが0以下の場合を死亡とする（-1はヘルスが読めないことを示す）
        return currentHealth <= 0f && currentHealth != -1f;
    }
    
    /// <summary>
    /// プレイヤーの現在のヘルスを取得（リフレクション使用）
    /// </summary>
    float GetPlayerCurrentHealth()
    {
        // HealthbarBehaviorから現在のヘルスを取得を試行
        if (healthbarBehavior != null)
        {
            try
            {
                // リフレクションを使用してヘルス値を取得
                System.Type healthbarType = healthbarBehavior.GetType();
                // Names are tried in order and the first match wins. For each name the property is
                // checked before the field, so a "CurrentHP" field beats a "Health" property. Both
                // casings are listed because lookups are case-sensitive.
                var healthProperties = new string[] { "CurrentHP", "currentHP", "Health", "health", "HP", "hp", "Value", "value" };
                
                foreach (string propName in healthProperties)
                {
                    // プロパティとして試行
                    var property = healthbarType.GetProperty(propName);
                    if (property != null && (property.PropertyType == typeof(float) || property.PropertyType == typeof(int)))
                    {
                        object value = property.GetValue(healthbarBehavior);
                        // The value comes back boxed, so it must be unboxed to its exact type
                        // before an int is widened to float.
                        return value is float ? (float)value : (int)value;
                    }
                    
                    // フィールドとして試行
                    var field = healthbarType.GetField(propName);
                    if (field != null && (field.FieldType == typeof(float) || field.FieldType == typeof(int)))
                    {
                        object value = field.GetValue(healthbarBehavior);
                        return value is float ? (float)value : (int)value;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (enableDebugLog)
                {
                    Debug.LogWarning("SVR_ReviveDetectionHelper: Failed to get health from HealthbarBehavior: " + e.Message);
                }
            }
        }
        
        // PlayerBehaviorから直接取得を試行
        if (playerBehavior != null)
        {
            try
            {
                // プレイヤーのヘルスバーオブジェクトを取得
                System.Type playerType = playerBehavior.GetType();
                // A non-public instance field; only properties, not fields, are then searched on
                // the object it holds.
                var healthbarField = playerType.GetField("healthbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (healthbarField != null)
                {
                    var healthbar = healthbarField.GetValue(playerBehavior);
                    if (healthbar != null)
                    {
                        // ヘルスバーからヘルス値を取得
                        System.Type healthbarType = healthbar.GetType();
                        var healthProperties = new string[] { "CurrentHP", "currentHP", "Health", "health", "HP", "hp", "Value", "value" };
                        
                        foreach (string propName in healthProperties)
                        {
                            var property = healthbarType.GetProperty(propName);
                            if (property != null && (property.PropertyType == typeof(float) || property.PropertyType == typeof(int)))
                            {
                                object value = property.GetValue(healthbar);
                                return value is float ? (float)value : (int)value;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                if (enableDebugLog)
                {
                    Debug.LogWarning("SVR_ReviveDetectionHelper: Failed to get health from PlayerBehavior: " + e.Message);
                }
            }
        }
        
        // A real health of exactly -1 cannot be told apart from this marker.
        return -1f; // サポートされていない
    }
    
    /// <summary>
    /// プレイヤー復活時の処理
    /// </summary>
    void OnPlayerRevived()
    {
        // With a null manager the notification is dropped, but the coroutine still clears
        // wasPlayerDead.
        if (standingImageManager != null)
        {
            standingImageManager.OnPlayerRevived();
            
            if (enableDebugLog)
            {
                Debug.Log("SVR_ReviveDetectionHelper: Player revive detected and notified to Standing Image Manager");
            }
        }
    }
    
    /// <summary>
    /// 手動で復活を通知する（外部から呼び出し可能）
    /// </summary>
    [ContextMenu("Trigger Manual Revive")]
    public void TriggerManualRevive()
    {
        // wasPlayerDead is left unchanged, so automatic detection can still fire for the same
        // death.
        OnPlayerRevived();
        Debug.Log("SVR_ReviveDetectionHelper: Manual revive triggered");
    }
    
    /// <summary>
    /// 復活検出機能の状態を表示
    /// </summary>
    [ContextMenu("Show Monitor Status")]
    public void ShowMonitorStatus()
    {
        Debug.Log("=== Revive Detection Helper Status ===");
        Debug.Log($"Revive Detection Enabled: {enableReviveDetection}");
        Debug.Log($"Was Player Dead: {wasPlayerDead}");
        Debug.Log($"Previous Health: {previousHealth}");
        Debug.Log($"Current Health: {GetPlayerCurrentHealth()}");
        // Health is read again here, so this line and the one above may reflect different moments.
        Debug.Log($"Is Player Dead: {IsPlayerDead(GetPlayerCurrentHealth())}");
        Debug.Log($"Player Behavior Found: {playerBehavior != null}");
        Debug.Log($"Standing Image Manager Found: {standingImageManager != null}");
        // True only means the loop was started and not stopped through SetReviveDetectionEnabled.
        Debug.Log($"Monitoring Coroutine Active: {reviveMonitoringCoroutine != null}");
    }
    
    /// <summary>
    /// 復活検出機能の有効/無効を切り替え
    /// </summary>
    public void SetReviveDetectionEnabled(bool enabled)
    {
        enableReviveDetection = enabled;
        
        if (enabled && reviveMonitoringCoroutine == null)
        {
            // wasPlayerDead survives a stop and restart, so if the player recovered while
            // monitoring was off, the first healthy reading triggers a notification.
            reviveMonitoringCoroutine = StartCoroutine(MonitorPlayerRevive());
            if (enableDebugLog)
            {
                Debug.Log("SVR_ReviveDetectionHelper: Revive monitoring enabled");
            }
        }
        else if (!enabled && reviveMonitoringCoroutine != null)
        {
            StopCoroutine(reviveMonitoringCoroutine);
            reviveMonitoringCoroutine = null;
            if (enableDebugLog)
            {
                Debug.Log("SVR_ReviveDetectionHelper: Revive monitoring disabled");
            }
        }
    }
    
    /// <summary>
    /// 立ち絵マネージャーの参照を変更
    /// </summary>
    public void SetStandingImageManager(SVR_StandingImageManager newManager)
    {
        // Not null-checked; passing null turns later revive notifications into no-ops.
        standingImageManager = newManager;
        
        if (enableDebugLog)
        {
            Debug.Log("SVR_ReviveDetectionHelper: Standing Image Manager reference updated");
        }
    }
    
    void OnDestroy()
    {
        // コルーチンを停止
        if (reviveMonitoringCoroutine != null)
        {
            // The handle is not cleared here.
            StopCoroutine(reviveMonitoringCoroutine);
        }
    }
}
