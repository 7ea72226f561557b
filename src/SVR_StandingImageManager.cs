using UnityEngine;
using UnityEngine.UI;
using JalreTor;
using System.Collections;
using System.Reflection;
using System.Linq;
using UnityEngine.Video;
using JalreTor.Save;

public class SVR_StandingImageManager : MonoBehaviour
{
    [Header("Required Components")]
    public Image standingImageDisplay;
    public Image backgroundImageDisplay;
    public Image frameImageDisplay;
    public SVR_CharacterStandingData characterData;
    
    [Header("Video Components (Manual Setup Required)")]
    public bool enableVideoSupport = true;
    [Tooltip("VideoPlayerコンポーネントを手動で割り当ててください")]
    public VideoPlayer videoPlayer;
    [Tooltip("動画表示用RawImageを手動で割り当ててください")]
    public RawImage videoDisplay;
    
    [Header("Chroma Key Settings")]
    [Tooltip("クロマキー機能を有効にする")]
    public bool enableChromaKey = true;
    [Tooltip("立ち絵表示用のマテリアル（クロマキーシェーダーを使用）")]
    public Material standingImageMaterial;
    [Tooltip("動画表示用のマテリアル（クロマキーシェーダーを使用）")]
    public Material videoDisplayMaterial;
    [Tooltip("クロマキー設定のデバッグログを有効にする")]
    public bool debugChromaKey = false;
    
    // クロマキーシェーダープロパティ用のキャッシュ
    private static readonly int ChromaKeyColorProperty = Shader.PropertyToID("_ChromaKeyColor");
    private static readonly int ThresholdProperty = Shader.PropertyToID("_Threshold");
    private static readonly int SmoothnessProperty = Shader.PropertyToID("_Smoothness");
    
    [Header("Animation Settings")]
    public float damageDisplayTime = 0.5f;
    public float shakeIntensity = 10f;
    public AnimationCurve shakeAnimation = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
    
    [Header("Death Animation Settings")]
    public float deathFadeTime = 1.0f;
    public float deathDisplayDelay = 0.2f;
    public AnimationCurve deathFadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public bool enableDeathShake = true;
    public float deathShakeIntensity = 15f;
    public float deathShakeTime = 0.8f;
    
    [Header("Level Up Animation Settings")]
    public bool enableLevelUpEffect = true;
    public float levelUpDisplayTime = 1.5f;
    public float levelUpFlashTime = 0.5f;
    public Color levelUpFlashColor = Color.white;
    public float levelUpScaleAmount = 1.2f;
    public float levelUpScaleTime = 0.3f;
    public AnimationCurve levelUpFlashCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
    public AnimationCurve levelUpScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    
    [Header("Background Settings")]
    public bool enableBackgroundChange = true;
    public float backgroundTransitionTime = 0.3f;
    
    [Header("Frame Settings")]
    public bool enableFrameChange = true;
    
    [Header("Advanced Settings")]
    public bool useHealthMonitoring = false;
    public float healthCheckInterval = 0.1f;
    
    [Header("UI Monitoring")]
    public bool monitorAbilitiesWindow = true;
    public bool monitorChestWindow = true;
    public bool monitorPauseWindow = true;
    public float maxDamageTime = 2.0f;
    
    [Header("Death Detection Settings")]
    public bool enableDeathDetection = true;
    public bool enableReviveDetection = true;
    
    [Header("Level Up System Settings")]
    public bool enableLevelUpSprites = true;
    public bool enableAutoLevelUpDetection = true;
    
    [Header("Monster Survivors Integration")]
    public bool enableMonsterSurvivorsIntegration = true;
    public bool debugMonsterSurvivorsSync = true;
    
    // Coroutines
    private Coroutine damageAnimationCoroutine;
    private Coroutine healthMonitoringCoroutine;
    private Coroutine backgroundTransitionCoroutine;
    private Coroutine uiMonitoringCoroutine;
    private Coroutine forceDamageResetCoroutine;
    private Coroutine deathAnimationCoroutine;
    private Coroutine levelUpEffectCoroutine;
    
    // State variables
    private Vector2 originalAnchoredPosition;
    private Vector2 normalAnchoredPosition; // 通常時の表示位置（オフセット込み）
    private Vector3 originalScale;
    private SVR_CharacterStandingData.CharacterStanding currentCharacterData;
    private bool isDamaged = false;
    private bool isDead = false;
    private bool isLevelingUp = false;
    private bool isAbilitiesWindowOpen = false;
    private bool isChestWindowOpen = false;
    private bool isPauseWindowOpen = false;
    
    private float previousHealth = -1f;
    private int currentCharacterNumber = -1;
    
    // Video related variables
    private RenderTexture videoTexture;
    private bool isDisplayingVideo = false;
    
    // 📱 クロマキー対応マテリアルインスタンス
    private Material standingImageMaterialInstance;
    private Material videoDisplayMaterialInstance;
    
    // Monster Survivors integration
    private ExperienceManager experienceManager;
    private PlayerBehavior playerBehavior;
    
    private void Start()
    {
        if (!ValidateRequiredComponents())
        {
            return;
        }
        
        InitializeStandingImageSettings();
        
        if (enableVideoSupport)
        {
            InitializeVideoComponents();
        }
        
        // 📱 クロマキー対応マテリアルの初期化
        if (enableChromaKey)
        {
            InitializeChromaKeyMaterials();
        }
        
        originalAnchoredPosition = standingImageDisplay.rectTransform.anchoredPosition;
        normalAnchoredPosition = originalAnchoredPosition;
        originalScale = standingImageDisplay.transform.localScale;
        
        ConnectToExperienceManager();
        
        if (enableMonsterSurvivorsIntegration)
        {
            InitializeMonsterSurvivorsIntegration();
        }
        
        UpdateCharacterStanding();
        SubscribeToPlayerDamage();
        SubscribeToDeathAndReviveEvents();
        
        if (monitorAbilitiesWindow || monitorChestWindow || monitorPauseWindow)
        {
            uiMonitoringCoroutine = StartCoroutine(MonitorUIWindows());
        }
        
        // 📱 遅延クロマキー適用（初期化完了を確実に待つ）
        if (enableChromaKey)
        {
            StartCoroutine(ApplyChromaKeyAfterInitialization());
        }
    }
    
    private void InitializeStandingImageSettings()
    {
        if (standingImageDisplay == null) return;
        
        standingImageDisplay.type = Image.Type.Simple;
        standingImageDisplay.preserveAspect = true;
        standingImageDisplay.raycastTarget = false;
        
        Debug.Log("Standing image settings initialized with aspect ratio preservation");
    }
    
    private void InitializeVideoComponents()
    {
        if (!enableVideoSupport)
        {
            Debug.Log("Video support is disabled");
            return;
        }
        
        // Check if components are manually assigned
        if (videoPlayer == null)
        {
            Debug.LogWarning("SVR_StandingImageManager: VideoPlayer is not assigned! Please assign it manually in the inspector.");
            return;
        }
        
        if (videoDisplay == null)
        {
            Debug.LogWarning("SVR_StandingImageManager: Video Display (RawImage) is not assigned! Please assign it manually in the inspector.");
            return;
        }
        
        // Configure the manually assigned VideoPlayer
        videoPlayer.renderMode = VideoRenderMode.RenderTexture;
        videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
        videoPlayer.playOnAwake = false;
        videoPlayer.waitForFirstFrame = true;
        
        // 音声出力設定を追加
        videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;
        
        // Don't create render texture here - we'll create it when we have video with known dimensions
        // Just configure the display to be hidden initially
        videoDisplay.gameObject.SetActive(false);
        
        Debug.Log($"Video components initialized manually - VideoPlayer: {videoPlayer.name}, RawImage: {videoDisplay.name}");
    }
    
    private IEnumerator ApplyChromaKeyAfterInitialization()
    {
        // 1フレーム待機して全ての初期化を確実に完了させる
        yield return null;
        
        if (enableChromaKey && currentCharacterNumber != -1)
        {
            UpdateChromaKeySettings();
            if (debugChromaKey)
            {
                Debug.Log("Initial chroma key settings applied after initialization");
            }
        }
    }
    
    private void InitializeChromaKeyMaterials()
    {
        if (!enableChromaKey) return;
        
        // 立ち絵用マテリアルの初期化
        if (standingImageMaterial != null && standingImageDisplay != null)
        {
            // マテリアルのインスタンスを作成（元のアセットを変更しないため）
            standingImageMaterialInstance = new Material(standingImageMaterial);
            standingImageMaterialInstance.name = standingImageMaterial.name + " (Instance)";
            standingImageDisplay.material = standingImageMaterialInstance;
            
            if (debugChromaKey)
            {
                Debug.Log($"Standing image material instance created: {standingImageMaterialInstance.name}");
            }
            
            // 初期化時のクロマキー設定は遅延実行される（ApplyChromaKeyAfterInitializationで適用）
        }
        else if (enableChromaKey)
        {
            Debug.LogWarning("Standing Image Material is not assigned! Chroma key effects will not work for sprites.");
        }
        
        // 動画表示用マテリアルの初期化
        if (videoDisplayMaterial != null && videoDisplay != null)
        {
            // マテリアルのインスタンスを作成（元のアセットを変更しないため）
            videoDisplayMaterialInstance = new Material(videoDisplayMaterial);
            videoDisplayMaterialInstance.name = videoDisplayMaterial.name + " (Instance)";
            videoDisplay.material = videoDisplayMaterialInstance;
            
            if (debugChromaKey)
            {
                Debug.Log($"Video display material instance created: {videoDisplayMaterialInstance.name}");
            }
            
            // 初期化時のクロマキー設定は遅延実行される（ApplyChromaKeyAfterInitializationで適用）
        }
        else if (enableChromaKey && enableVideoSupport)
        {
            Debug.LogWarning("Video Display Material is not assigned! Chroma key effects will not work for videos.");
        }
    }
    
    /// <summary>
    /// 現在のキャラクターと状態に応じてクロマキー設定を更新
    /// </summary>
    private void UpdateChromaKeySettings()
    {
        if (!enableChromaKey || characterData == null || currentCharacterNumber == -1)
        {
            return;
        }
        
        Color chromaKeyColor;
        float threshold, smoothness;
        
        bool hasCustomSettings = characterData.GetChromaKeySettings(
            currentCharacterNumber, 
            out chromaKeyColor, 
            out threshold, 
            out smoothness, 
            isDamaged, 
            isDead, 
            isLevelingUp
        );
        
        if (debugChromaKey)
        {
            Debug.Log($"Updating chroma key settings for character {currentCharacterNumber}:");
            Debug.Log($"  States: Damaged={isDamaged}, Dead={isDead}, LevelUp={isLevelingUp}");
            Debug.Log($"  Custom Settings: {hasCustomSettings}");
            Debug.Log($"  Color: {chromaKeyColor}, Threshold: {threshold:F3}, Smoothness: {smoothness:F3}");
        }
        
        // 立ち絵用マテリアルの更新
        if (standingImageMaterialInstance != null)
        {
            ApplyChromaKeyToMaterial(standingImageMaterialInstance, chromaKeyColor, threshold, smoothness);
        }
        
        // 動画表示用マテリアルの更新
        if (videoDisplayMaterialInstance != null)
        {
            ApplyChromaKeyToMaterial(videoDisplayMaterialInstance, chromaKeyColor, threshold, smoothness);
        }
    }
    
    /// <summary>
    /// マテリアルにクロマキー設定を適用
    /// </summary>
    private void ApplyChromaKeyToMaterial(Material material, Color chromaKeyColor, float threshold, float smoothness)
    {
        if (material == null) return;
        
        try
        {
            material.SetColor(ChromaKeyColorProperty, chromaKeyColor);
            material.SetFloat(ThresholdProperty, threshold);
            material.SetFloat(SmoothnessProperty, smoothness);
            
            if (debugChromaKey)
            {
                Debug.Log($"Applied chroma key settings to material {material.name}: Color={chromaKeyColor}, Threshold={threshold:F3}, Smoothness={smoothness:F3}");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Failed to apply chroma key settings to material {material.name}: {e.Message}");
        }
    }
    
    /// <summary>
    /// マテリアルがクロマキーシェーダーを使用しているかチェック
    /// </summary>
    private bool IsChromaKeyMaterial(Material material)
    {
        if (material == null || material.shader == null)
            return false;
            
        return material.shader.name.Contains("ChromaKey") || material.HasProperty(ChromaKeyColorProperty);
    }

    private void InitializeMonsterSurvivorsIntegration()
    {
        playerBehavior = FindObjectOfType<PlayerBehavior>();
        if (playerBehavior != null)
        {
            if (debugMonsterSurvivorsSync)
            {
                Debug.Log("SVR_StandingImageManager: Monster Survivors integration initialized");
            }
        }
        else
        {
            if (debugMonsterSurvivorsSync)
            {
                Debug.LogWarning("SVR_StandingImageManager: PlayerBehavior not found. Monster Survivors integration limited.");
            }
        }
    }

    public void ForceUpdateCharacterFromPlayerBehavior(int monsterSurvivorsCharacterId)
    {
        int standingCharacterNumber = monsterSurvivorsCharacterId + 1;
        
        PlayerPrefs.SetInt("SelectedCharacter", standingCharacterNumber);
        PlayerPrefs.Save();
        
        currentCharacterNumber = -1;
        UpdateCharacterStanding();
        
        if (debugMonsterSurvivorsSync)
        {
            Debug.Log($"SVR_StandingImageManager: Character forced update from PlayerBehavior - MS ID: {monsterSurvivorsCharacterId}, Standing Number: {standingCharacterNumber}");
        }
    }

    public void UpdateCharacterFromMonsterSurvivors()
    {
        if (!enableMonsterSurvivorsIntegration) return;
        
        try
        {
            var saveManager = GameController.SaveManager;
            if (saveManager != null)
            {
                var charactersSave = saveManager.GetSave<CharactersSave>("Characters");
                if (charactersSave != null)
                {
                    int monsterSurvivorsCharacterId = charactersSave.SelectedCharacterId;
                    
                    ForceUpdateCharacterFromPlayerBehavior(monsterSurvivorsCharacterId);
                    
                    if (debugMonsterSurvivorsSync)
                    {
                        Debug.Log($"SVR_StandingImageManager: Updated from Monster Survivors save - Character ID: {monsterSurvivorsCharacterId}");
                    }
                }
                else
                {
                    if (debugMonsterSurvivorsSync)
                    {
                        Debug.LogWarning("SVR_StandingImageManager: CharactersSave not found");
                    }
                }
            }
            else
            {
                if (debugMonsterSurvivorsSync)
                {
                    Debug.LogWarning("SVR_StandingImageManager: SaveManager not found");
                }
            }
        }
        catch (System.Exception ex)
        {
            if (debugMonsterSurvivorsSync)
            {
                Debug.LogError($"SVR_StandingImageManager: Error updating from Monster Survivors: {ex.Message}");
            }
        }
    }
    
    private void ConnectToExperienceManager()
    {
        if (!enableAutoLevelUpDetection) return;
        
        experienceManager = FindObjectOfType<ExperienceManager>();
        if (experienceManager != null)
        {
            experienceManager.onXpLevelChanged += OnLevelChanged;
            Debug.Log("Standing Image Manager: Connected to Experience Manager for level up detection");
        }
        else
        {
            Debug.LogWarning("Standing Image Manager: Experience Manager not found. Level up sprite effects will not work automatically.");
        }
    }
    
    private void OnLevelChanged(int newLevel)
    {
        if (!enableLevelUpSprites || currentCharacterData == null || isDead || isLevelingUp)
            return;
            
        Debug.Log($"Standing Image Manager: Level up detected! New level: {newLevel}");
        
        if (characterData.HasLevelUpSprite(currentCharacterNumber))
        {
            Debug.Log($"Standing Image Manager: Level up sprite found for character {currentCharacterNumber}");
            
            if (enableLevelUpEffect)
            {
                if (levelUpEffectCoroutine != null)
                    StopCoroutine(levelUpEffectCoroutine);
                    
                levelUpEffectCoroutine = StartCoroutine(LevelUpEffect());
            }
            else
            {
                TriggerLevelUpSpriteChange();
            }
        }
        else
        {
            Debug.Log($"Standing Image Manager: No level up sprite set for character {currentCharacterNumber}");
        }
    }
    
    private IEnumerator LevelUpEffect()
    {
        isLevelingUp = true;
        
        StopDamageAnimation();
        StopVideo();
        
        SetLevelUpImage();
        UpdateBackgroundForLevelUp();
        UpdateFrameForLevelUp();
        AdjustStandingImageSizeForLevelUp();
        
        // 📱 レベルアップ時のクロマキー設定を適用
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
        
        Coroutine flashCoroutine = StartCoroutine(LevelUpFlashEffect());
        Coroutine scaleCoroutine = StartCoroutine(LevelUpScaleEffect());
        
        yield return flashCoroutine;
        yield return scaleCoroutine;
        
        yield return new WaitForSecondsRealtime(levelUpDisplayTime);
        
        isLevelingUp = false;
        ForceResetToNormalState();
        
        Debug.Log("Standing Image Manager: Level up effect completed");
    }
    
    private IEnumerator LevelUpFlashEffect()
    {
        if (standingImageDisplay == null) yield break;
        
        Color originalColor = standingImageDisplay.color;
        float elapsed = 0f;
        
        while (elapsed < levelUpFlashTime)
        {
            float normalizedTime = elapsed / levelUpFlashTime;
            float flashIntensity = levelUpFlashCurve.Evaluate(normalizedTime);
            
            Color flashColor = Color.Lerp(originalColor, levelUpFlashColor, flashIntensity);
            standingImageDisplay.color = flashColor;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        standingImageDisplay.color = originalColor;
    }
    
    private IEnumerator LevelUpScaleEffect()
    {
        if (standingImageDisplay == null) yield break;
        
        float elapsed = 0f;
        
        while (elapsed < levelUpScaleTime)
        {
            float normalizedTime = elapsed / levelUpScaleTime;
            float scaleValue = levelUpScaleCurve.Evaluate(normalizedTime);
            
            float currentScale;
            if (normalizedTime <= 0.5f)
            {
                currentScale = Mathf.Lerp(1f, levelUpScaleAmount, normalizedTime * 2f);
            }
            else
            {
                currentScale = Mathf.Lerp(levelUpScaleAmount, 1f, (normalizedTime - 0.5f) * 2f);
            }
            
            standingImageDisplay.transform.localScale = originalScale * currentScale;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        standingImageDisplay.transform.localScale = originalScale;
    }
    
    public void TriggerLevelUpSpriteChange()
    {
        if (!enableLevelUpSprites || currentCharacterData == null || isDead)
            return;
            
        if (characterData.HasLevelUpSprite(currentCharacterNumber))
        {
            isLevelingUp = true;
            
            StopDamageAnimation();
            StopVideo();
            
            SetLevelUpImage();
            UpdateBackgroundForLevelUp();
            UpdateFrameForLevelUp();
            AdjustStandingImageSizeForLevelUp();
            
            // 📱 レベルアップ時のクロマキー設定を適用
            if (enableChromaKey)
            {
                UpdateChromaKeySettings();
            }
            
            StartCoroutine(ResetFromLevelUpAfterDelay());
        }
    }
    
    private IEnumerator ResetFromLevelUpAfterDelay()
    {
        yield return new WaitForSecondsRealtime(levelUpDisplayTime);
        
        isLevelingUp = false;
        ForceResetToNormalState();
    }
    
    private void SetLevelUpImage()
    {
        if (currentCharacterData?.levelUpSprite != null)
        {
            standingImageDisplay.sprite = currentCharacterData.levelUpSprite;
            ShowSprite();
        }
        else
        {
            Debug.LogWarning($"Level up sprite not found for character {currentCharacterNumber}, using normal sprite");
            SetNormalImage();
        }
    }
    
    private void UpdateBackgroundForLevelUp()
    {
        if (!enableBackgroundChange || backgroundImageDisplay == null) return;
        
        // 遷移コルーチンが開始時の色を保持するため、先にアルファ値を設定する
        float levelUpAlpha = characterData.GetBackgroundAlpha(currentCharacterNumber, false, true);
        Color bgColor = backgroundImageDisplay.color;
        bgColor.a = levelUpAlpha;
        backgroundImageDisplay.color = bgColor;
        
        Sprite levelUpBackgroundSprite = characterData.GetBackgroundSprite(currentCharacterNumber, false, false, true);
        if (levelUpBackgroundSprite != null)
        {
            if (backgroundTransitionCoroutine != null)
            {
                StopCoroutine(backgroundTransitionCoroutine);
            }
            backgroundTransitionCoroutine = StartCoroutine(TransitionBackground(levelUpBackgroundSprite));
        }
    }
    
    private void UpdateFrameForLevelUp()
    {
        if (!enableFrameChange || frameImageDisplay == null) return;
        
        Sprite levelUpFrameSprite = characterData.GetFrameSprite(currentCharacterNumber, false, true);
        if (levelUpFrameSprite != null)
        {
            frameImageDisplay.sprite = levelUpFrameSprite;
        }
    }
    
    private void AdjustStandingImageSizeForLevelUp()
    {
        if (standingImageDisplay == null || currentCharacterData == null) return;
        
        standingImageDisplay.preserveAspect = true;
        RectTransform imageRect = standingImageDisplay.rectTransform;
        RectTransform containerRect = GetComponent<RectTransform>();
        
        float levelUpScale = characterData.GetStandingImageScale(currentCharacterNumber, false, true);
        Vector2 levelUpOffset = characterData.GetStandingImageOffset(currentCharacterNumber, false, true);
        
        float availableWidth = containerRect.rect.width * levelUpScale;
        float availableHeight = containerRect.rect.height * levelUpScale;
        
        Sprite levelUpSprite = currentCharacterData.levelUpSprite ?? currentCharacterData.normalSprite;
        
        if (levelUpSprite != null)
        {
            float spriteWidth = levelUpSprite.rect.width;
            float spriteHeight = levelUpSprite.rect.height;
            float aspectRatio = spriteHeight / spriteWidth;
            
            float targetWidth = availableWidth;
            float targetHeight = targetWidth * aspectRatio;
            
            if (targetHeight > availableHeight)
            {
                targetHeight = availableHeight;
                targetWidth = targetHeight / aspectRatio;
            }
            
            imageRect.sizeDelta = new Vector2(targetWidth, targetHeight);
            Vector2 basePosition = originalAnchoredPosition;
            imageRect.anchoredPosition = new Vector2(
                basePosition.x + levelUpOffset.x,
                basePosition.y + levelUpOffset.y
            );
        }
    }
    
    private void StopDamageAnimation()
    {
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
            damageAnimationCoroutine = null;
        }
        
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
            forceDamageResetCoroutine = null;
        }
        
        isDamaged = false;
    }

    private bool ValidateRequiredComponents()
    {
        bool isValid = true;
        
        if (standingImageDisplay == null)
        {
            Debug.LogError("Standing Image Display is not assigned!");
            isValid = false;
        }
        
        if (characterData == null)
        {
            Debug.LogError("Character Data is not assigned! Please assign the Character Standing Data ScriptableObject.");
            isValid = false;
        }
        
        if (enableVideoSupport)
        {
            if (videoPlayer == null)
            {
                Debug.LogError("Video Player is not assigned! Please assign a VideoPlayer component in the inspector, or disable video support.");
                isValid = false;
            }
            
            if (videoDisplay == null)
            {
                Debug.LogError("Video Display (RawImage) is not assigned! Please assign a RawImage component in the inspector, or disable video support.");
                isValid = false;
            }
            
            // Validate VideoPlayer settings
            if (videoPlayer != null && videoDisplay != null)
            {
                if (videoPlayer.renderMode != VideoRenderMode.RenderTexture)
                {
                    Debug.LogWarning("VideoPlayer render mode should be set to RenderTexture for proper video display.");
                }
            }
        }
        
        return isValid;
    }
    
    private void SubscribeToPlayerDamage()
    {
        if (useHealthMonitoring)
        {
            healthMonitoringCoroutine = StartCoroutine(MonitorPlayerHealth());
            Debug.Log("Standing Image Manager: Using health monitoring method");
        }
        else
        {
            CharacterBehavior.OnPlayerTakeDamage.AddListener(OnPlayerDamaged);
            Debug.Log("Standing Image Manager: Connected to player damage events");
        }
    }
    
    private void SubscribeToDeathAndReviveEvents()
    {
        if (!enableDeathDetection) return;
        
        PlayerBehavior playerBehavior = FindObjectOfType<PlayerBehavior>();
        if (playerBehavior != null)
        {
            playerBehavior.onPlayerDied += OnPlayerDied;
            Debug.Log("Standing Image Manager: Connected to player death events");
        }
        else
        {
            Debug.LogWarning("Standing Image Manager: PlayerBehavior not found, death detection disabled");
        }
    }
    
    private void OnPlayerDied()
    {
        if (currentCharacterData == null)
        {
            return;
        }
        
        Debug.Log("Standing Image Manager: Player died, switching to death image immediately");
        
        isDead = true;
        isLevelingUp = false;
        isDamaged = false;
        
        StopAllAnimations();
        StopVideo();
        
        if (deathAnimationCoroutine != null)
        {
            StopCoroutine(deathAnimationCoroutine);
        }
        deathAnimationCoroutine = StartCoroutine(DeathAnimation());
    }
    
    public void OnPlayerRevived()
    {
        if (!enableReviveDetection)
        {
            return;
        }
        
        if (!isDead)
        {
            return;
        }
        
        Debug.Log("Standing Image Manager: Player revived, switching to normal image");
        
        isDead = false;
        isLevelingUp = false;
        
        StopAllAnimations();
        ForceResetToNormalState();
    }
    
    private IEnumerator DeathAnimation()
    {
        SetDeathImage();
        
        UpdateBackgroundForDeath();
        UpdateFrameForDeath();
        AdjustStandingImageSizeForDeath();
        
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
        
        if (enableDeathShake)
        {
            yield return StartCoroutine(DeathShakeEffect());
        }
        
    }
    
    private IEnumerator DeathShakeEffect()
    {
        float elapsed = 0f;
        Vector2 deathOriginalPosition = standingImageDisplay.rectTransform.anchoredPosition;
        
        while (elapsed < deathShakeTime)
        {
            float normalizedTime = elapsed / deathShakeTime;
            float intensity = (1f - normalizedTime) * deathShakeIntensity;
            
            Vector2 shakeOffset = new Vector2(
                Random.Range(-intensity, intensity),
                Random.Range(-intensity, intensity)
            );
            
            standingImageDisplay.rectTransform.anchoredPosition = deathOriginalPosition + shakeOffset;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        standingImageDisplay.rectTransform.anchoredPosition = deathOriginalPosition;
    }
    
    private IEnumerator DeathFadeEffect()
    {
        float elapsed = 0f;
        Color originalColor = standingImageDisplay.color;
        
        while (elapsed < deathFadeTime)
        {
            float normalizedTime = elapsed / deathFadeTime;
            float fadeValue = deathFadeCurve.Evaluate(normalizedTime);
            
            Color fadeColor = originalColor;
            fadeColor.a = fadeValue;
            standingImageDisplay.color = fadeColor;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        Color finalColor = originalColor;
        finalColor.a = deathFadeCurve.Evaluate(1f);
        standingImageDisplay.color = finalColor;
    }
    
    private void SetDeathImage()
    {
        if (currentCharacterData?.deathSprite != null)
        {
            standingImageDisplay.sprite = currentCharacterData.deathSprite;
            ShowSprite();
        }
        else
        {
            Debug.LogWarning($"Death sprite not found for character {currentCharacterNumber}, using normal sprite");
            SetNormalImage();
        }
    }
    
    private void UpdateBackgroundForDeath()
    {
        if (!enableBackgroundChange || backgroundImageDisplay == null) return;
        
        // 遷移コルーチンが開始時の色を保持するため、先にアルファ値を設定する
        float deathAlpha = characterData.GetBackgroundAlpha(currentCharacterNumber, true, false);
        Color bgColor = backgroundImageDisplay.color;
        bgColor.a = deathAlpha;
        backgroundImageDisplay.color = bgColor;
        
        Sprite deathBackgroundSprite = characterData.GetBackgroundSprite(currentCharacterNumber, false, true, false);
        if (deathBackgroundSprite != null)
        {
            if (backgroundTransitionCoroutine != null)
            {
                StopCoroutine(backgroundTransitionCoroutine);
            }
            backgroundTransitionCoroutine = StartCoroutine(TransitionBackground(deathBackgroundSprite));
        }
    }
    
    private void UpdateFrameForDeath()
    {
        if (!enableFrameChange || frameImageDisplay == null) return;
        
        Sprite deathFrameSprite = characterData.GetFrameSprite(currentCharacterNumber, true, false);
        if (deathFrameSprite != null)
        {
            frameImageDisplay.sprite = deathFrameSprite;
        }
    }
    
    private void AdjustStandingImageSizeForDeath()
    {
        if (standingImageDisplay == null || currentCharacterData == null) return;
        
        standingImageDisplay.preserveAspect = true;
        RectTransform imageRect = standingImageDisplay.rectTransform;
        RectTransform containerRect = GetComponent<RectTransform>();
        
        float deathScale = characterData.GetStandingImageScale(currentCharacterNumber, true, false);
        Vector2 deathOffset = characterData.GetStandingImageOffset(currentCharacterNumber, true, false);
        
        float availableWidth = containerRect.rect.width * deathScale;
        float availableHeight = containerRect.rect.height * deathScale;
        
        Sprite deathSprite = currentCharacterData.deathSprite ?? currentCharacterData.normalSprite;
        
        if (deathSprite != null)
        {
            float spriteWidth = deathSprite.rect.width;
            float spriteHeight = deathSprite.rect.height;
            float aspectRatio = spriteHeight / spriteWidth;
            
            float targetWidth = availableWidth;
            float targetHeight = targetWidth * aspectRatio;
            
            if (targetHeight > availableHeight)
            {
                targetHeight = availableHeight;
                targetWidth = targetHeight / aspectRatio;
            }
            
            imageRect.sizeDelta = new Vector2(targetWidth, targetHeight);
            Vector2 basePosition = originalAnchoredPosition;
            imageRect.anchoredPosition = new Vector2(
                basePosition.x + deathOffset.x,
                basePosition.y + deathOffset.y
            );
        }
    }
    
    private void StopAllAnimations()
    {
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
            damageAnimationCoroutine = null;
        }
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
            forceDamageResetCoroutine = null;
        }
        if (deathAnimationCoroutine != null)
        {
            StopCoroutine(deathAnimationCoroutine);
            deathAnimationCoroutine = null;
        }
        if (levelUpEffectCoroutine != null)
        {
            StopCoroutine(levelUpEffectCoroutine);
            levelUpEffectCoroutine = null;
        }
        
        isDamaged = false;
    }
    
    private IEnumerator MonitorUIWindows()
    {
        while (true)
        {
            bool wasAbilitiesOpen = isAbilitiesWindowOpen;
            bool wasChestOpen = isChestWindowOpen;
            bool wasPauseOpen = isPauseWindowOpen;
            
            if (monitorAbilitiesWindow)
            {
                GameObject abilitiesWindow = GameObject.Find("Abilities Window");
                isAbilitiesWindowOpen = abilitiesWindow != null && abilitiesWindow.activeInHierarchy;
                
                if (isAbilitiesWindowOpen && !wasAbilitiesOpen)
                {
                    OnUIWindowOpened("Abilities");
                }
                else if (!isAbilitiesWindowOpen && wasAbilitiesOpen)
                {
                    OnUIWindowClosed("Abilities");
                }
            }
            
            if (monitorChestWindow)
            {
                GameObject chestWindow = GameObject.Find("Chest Window");
                isChestWindowOpen = chestWindow != null && chestWindow.activeInHierarchy;
                
                if (isChestWindowOpen && !wasChestOpen)
                {
                    OnUIWindowOpened("Chest");
                }
                else if (!isChestWindowOpen && wasChestOpen)
                {
                    OnUIWindowClosed("Chest");
                }
            }
            
            if (monitorPauseWindow)
            {
                GameObject pauseWindow = GameObject.Find("Pause Window");
                isPauseWindowOpen = pauseWindow != null && pauseWindow.activeInHierarchy;
                
                if (isPauseWindowOpen && !wasPauseOpen)
                {
                    OnUIWindowOpened("Pause");
                }
                else if (!isPauseWindowOpen && wasPauseOpen)
                {
                    OnUIWindowClosed("Pause");
                }
            }
            
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }
    
    private void OnUIWindowOpened(string windowType)
    {
        if (isDead) return;
        
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
            damageAnimationCoroutine = null;
        }
        
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
            forceDamageResetCoroutine = null;
        }
        
        if (isDamaged && !isLevelingUp)
        {
            ForceResetToNormalState();
        }
        
        Debug.Log($"Standing Image: {windowType} window opened, reset damage state");
    }
    
    private void OnUIWindowClosed(string windowType)
    {
        Debug.Log($"Standing Image: {windowType} window closed");
    }
    
    private bool IsAnyUIWindowOpen()
    {
        return isAbilitiesWindowOpen || isChestWindowOpen || isPauseWindowOpen;
    }
    
    private IEnumerator MonitorPlayerHealth()
    {
        while (true)
        {
            PlayerBehavior playerBehavior = FindObjectOfType<PlayerBehavior>();
            
            if (playerBehavior != null)
            {
                float currentHealth = GetPlayerHealth(playerBehavior);
                
                if (previousHealth > 0 && currentHealth < previousHealth && currentHealth > 0)
                {
                    OnPlayerDamaged();
                }
                
                previousHealth = currentHealth;
            }
            
            yield return new WaitForSecondsRealtime(healthCheckInterval);
        }
    }
    
    private float GetPlayerHealth(object player)
    {
        System.Type playerType = player.GetType();
        
        string[] possibleProperties = { "CurrentHP", "Health", "HP", "currentHealth", "health" };
        
        foreach (string propName in possibleProperties)
        {
            PropertyInfo prop = playerType.GetProperty(propName);
            if (prop != null && (prop.PropertyType == typeof(float) || prop.PropertyType == typeof(int)))
            {
                object value = prop.GetValue(player);
                return value is float ? (float)value : (int)value;
            }
            
            FieldInfo field = playerType.GetField(propName);
            if (field != null && (field.FieldType == typeof(float) || field.FieldType == typeof(int)))
            {
                object value = field.GetValue(player);
                return value is float ? (float)value : (int)value;
            }
        }
        
        return -1f;
    }
    
    public void UpdateCharacterStanding()
    {
        Debug.Log("=== UpdateCharacterStanding() START ===");
        
        if (characterData == null)
        {
            Debug.LogWarning("Character Data not assigned!");
            return;
        }
        
        int selectedCharacter = GetSelectedCharacterNumber();
        Debug.Log($"Selected character number: {selectedCharacter}");
        Debug.Log($"Current character number: {currentCharacterNumber}");
        
        if (currentCharacterNumber == selectedCharacter) 
        {
            Debug.Log("Same character, skipping update");
            return;
        }
        
        currentCharacterData = characterData.GetCharacterData(selectedCharacter);
        Debug.Log($"Character data retrieved: {currentCharacterData != null}");
        
        if (currentCharacterData != null)
        {
            Debug.Log($"Character data found: {currentCharacterData.characterName}");
            currentCharacterNumber = selectedCharacter;
            
            isDamaged = false;
            isDead = false;
            isLevelingUp = false;
            
            Debug.Log($"States reset - isDamaged: {isDamaged}, isDead: {isDead}, isLevelingUp: {isLevelingUp}");
            
            Debug.Log("About to call SetNormalImage()...");
            SetNormalImage();
            Debug.Log("SetNormalImage() completed, calling other methods...");
            
            AdjustStandingImageSize();
            UpdateBackground();
            UpdateFrame();
            
            // クロマキー設定を更新
            if (enableChromaKey)
            {
                UpdateChromaKeySettings();
            }
            
            Debug.Log($"Standing image updated for character {selectedCharacter} ({currentCharacterData.characterName})");
        }
        else
        {
            Debug.LogWarning($"Character data not found for character number {selectedCharacter}");
        }
        
        Debug.Log("=== UpdateCharacterStanding() END ===");
    }
    
    private void UpdateFrame()
    {
        if (!enableFrameChange || frameImageDisplay == null) return;
        
        Sprite frameSprite = characterData.GetFrameSprite(currentCharacterNumber, isDead, isLevelingUp);
        if (frameSprite != null)
        {
            frameImageDisplay.sprite = frameSprite;
        }
        else
        {
            frameImageDisplay.sprite = null;
        }
    }
    
    private void UpdateBackground()
    {
        if (!enableBackgroundChange || backgroundImageDisplay == null) return;
        
        // 遷移コルーチンが開始時の色を保持するため、先にアルファ値を設定する
        float targetAlpha = characterData.GetBackgroundAlpha(currentCharacterNumber, isDead, isLevelingUp);
        Color bgColor = backgroundImageDisplay.color;
        bgColor.a = targetAlpha;
        backgroundImageDisplay.color = bgColor;
        
        Sprite backgroundSprite = characterData.GetBackgroundSprite(currentCharacterNumber, isDamaged, isDead, isLevelingUp);
        if (backgroundSprite != null)
        {
            if (backgroundTransitionCoroutine != null)
            {
                StopCoroutine(backgroundTransitionCoroutine);
            }
            backgroundTransitionCoroutine = StartCoroutine(TransitionBackground(backgroundSprite));
        }
    }
    
    private IEnumerator TransitionBackground(Sprite newBackground)
    {
        if (backgroundImageDisplay == null) yield break;
        
        Color originalColor = backgroundImageDisplay.color;
        
        float elapsed = 0f;
        while (elapsed < backgroundTransitionTime / 2f)
        {
            float alpha = Mathf.Lerp(originalColor.a, 0f, elapsed / (backgroundTransitionTime / 2f));
            Color transitionColor = originalColor;
            transitionColor.a = alpha;
            backgroundImageDisplay.color = transitionColor;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        backgroundImageDisplay.sprite = newBackground;
        
        elapsed = 0f;
        while (elapsed < backgroundTransitionTime / 2f)
        {
            float alpha = Mathf.Lerp(0f, originalColor.a, elapsed / (backgroundTransitionTime / 2f));
            Color transitionColor = originalColor;
            transitionColor.a = alpha;
            backgroundImageDisplay.color = transitionColor;
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        backgroundImageDisplay.color = originalColor;
    }
    
    private void AdjustStandingImageSize()
    {
        // Handle video display differently
        if (isDisplayingVideo && videoDisplay != null)
        {
            AdjustVideoSize();
            return;
        }
        
        if (standingImageDisplay == null || currentCharacterData == null) return;
        
        if (standingImageDisplay.type != Image.Type.Simple)
        {
            standingImageDisplay.type = Image.Type.Simple;
        }
        
        standingImageDisplay.preserveAspect = true;
        RectTransform imageRect = standingImageDisplay.rectTransform;
        RectTransform containerRect = GetComponent<RectTransform>();
        
        float currentScale = characterData.GetStandingImageScale(currentCharacterNumber, isDead, isLevelingUp);
        Vector2 currentOffset = characterData.GetStandingImageOffset(currentCharacterNumber, isDead, isLevelingUp);
        
        float availableWidth = containerRect.rect.width * currentScale;
        float availableHeight = containerRect.rect.height * currentScale;
        
        Sprite currentSprite = GetCurrentSprite();
        if (currentSprite != null)
        {
            float spriteWidth = currentSprite.rect.width;
            float spriteHeight = currentSprite.rect.height;
            float originalAspectRatio = spriteHeight / spriteWidth;
            
            Debug.Log($"Original sprite size: {spriteWidth}x{spriteHeight}, ratio: {originalAspectRatio:F3}");
            Debug.Log($"Available area: {availableWidth}x{availableHeight}");
            
            float targetWidth = availableWidth;
            float targetHeight = targetWidth * originalAspectRatio;
            
            if (targetHeight > availableHeight)
            {
                targetHeight = availableHeight;
                targetWidth = targetHeight / originalAspectRatio;
            }
            
            Debug.Log($"Calculated size: {targetWidth}x{targetHeight}");
            
            imageRect.sizeDelta = new Vector2(targetWidth, targetHeight);
            
            Vector2 basePosition = originalAnchoredPosition;
            imageRect.anchoredPosition = new Vector2(
                basePosition.x + currentOffset.x,
                basePosition.y + currentOffset.y
            );
            
            if (!isDead && !isLevelingUp)
            {
                normalAnchoredPosition = imageRect.anchoredPosition;
            }
            
            Debug.Log($"Final position: {imageRect.anchoredPosition}, size: {imageRect.sizeDelta}");
        }
    }
    
    private void AdjustVideoSize()
    {
        if (videoDisplay == null || currentCharacterData == null) return;
        
        RectTransform videoRect = videoDisplay.rectTransform;
        RectTransform containerRect = GetComponent<RectTransform>();
        
        // Get video-specific scaling and offset
        float currentScale = characterData.GetVideoScale(currentCharacterNumber, isDead, isLevelingUp);
        Vector2 currentOffset = characterData.GetVideoOffset(currentCharacterNumber, isDead, isLevelingUp);
        
        Debug.Log($"Video scale: {currentScale}, offset: {currentOffset}");
        
        // Apply video-specific scaling to available area
        float availableWidth = containerRect.rect.width * currentScale;
        float availableHeight = containerRect.rect.height * currentScale;
        
        if (videoPlayer != null)
        {
            // Set aspect ratio to fit inside the container
            videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
            Debug.Log($"VideoPlayer aspect ratio set to: {videoPlayer.aspectRatio}");
        }
        
        VideoClip normalVideoClip = characterData.GetNormalVideoClip(currentCharacterNumber);
        if (normalVideoClip != null && videoPlayer != null)
        {
            // Assume 16:9 until the actual video dimensions are known
            float actualWidth = 16f;
            float actualHeight = 9f;
            
            if (videoPlayer.isPrepared && videoPlayer.clip == normalVideoClip)
            {
                // Get actual video dimensions if available
                actualWidth = videoPlayer.width;
                actualHeight = videoPlayer.height;
            }
            
            float videoAspectRatio = actualHeight / actualWidth;
            Debug.Log($"Video size: {actualWidth}x{actualHeight}, ratio: {videoAspectRatio:F3}");
            
            // Calculate display size based on aspect ratio and available space
            float targetWidth = availableWidth;
            float targetHeight = targetWidth * videoAspectRatio;
            
            if (targetHeight > availableHeight)
            {
                targetHeight = availableHeight;
                targetWidth = targetHeight / videoAspectRatio;
            }
            
            Debug.Log($"Calculated video size: {targetWidth}x{targetHeight}");
            
            videoRect.sizeDelta = new Vector2(targetWidth, targetHeight);
        }
        else
        {
            // Without a clip, match the sprite display size
            RectTransform imageRect = standingImageDisplay.rectTransform;
            videoRect.sizeDelta = imageRect.sizeDelta;
        }
        
        Vector2 basePosition = originalAnchoredPosition;
        // Apply video-specific offset
        videoRect.anchoredPosition = new Vector2(
            basePosition.x + currentOffset.x,
            basePosition.y + currentOffset.y
        );
        
        Debug.Log($"Final video position: {videoRect.anchoredPosition}, size: {videoRect.sizeDelta}");
    }
    
    private Sprite GetCurrentSprite()
    {
        if (currentCharacterData == null) return null;
        
        if (isLevelingUp && currentCharacterData.levelUpSprite != null)
            return currentCharacterData.levelUpSprite;
        
        if (isDead && currentCharacterData.deathSprite != null)
            return currentCharacterData.deathSprite;
            
        if (isDamaged && currentCharacterData.damagedSprite != null)
            return currentCharacterData.damagedSprite;
            
        return currentCharacterData.normalSprite;
    }
    
    private int GetSelectedCharacterNumber()
    {
        if (enableMonsterSurvivorsIntegration)
        {
            try
            {
                var saveManager = GameController.SaveManager;
                if (saveManager != null)
                {
                    var charactersSave = saveManager.GetSave<CharactersSave>("Characters");
                    if (charactersSave != null)
                    {
                        int monsterSurvivorsCharacterId = charactersSave.SelectedCharacterId;
                        int standingCharacterNumber = monsterSurvivorsCharacterId + 1;
                        
                        PlayerPrefs.SetInt("SelectedCharacter", standingCharacterNumber);
                        PlayerPrefs.Save();
                        
                        if (debugMonsterSurvivorsSync)
                        {
                            Debug.Log($"SVR_StandingImageManager: Got character from Monster Survivors save - MS ID: {monsterSurvivorsCharacterId}, Standing Number: {standingCharacterNumber}");
                        }
                        
                        return standingCharacterNumber;
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (debugMonsterSurvivorsSync)
                {
                    Debug.LogWarning($"SVR_StandingImageManager: Failed to get character from Monster Survivors save: {ex.Message}");
                }
            }
        }
        
        return PlayerPrefs.GetInt("SelectedCharacter", 1);
    }
    
    public void OnPlayerDamaged()
    {
        if (currentCharacterData == null || isDead || isLevelingUp)
        {
            return;
        }
        
        if (IsAnyUIWindowOpen())
        {
            Debug.Log("UI window is open, skipping damage animation");
            return;
        }
        
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
        }
        
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
        }
        
        damageAnimationCoroutine = StartCoroutine(DamageAnimation());
        forceDamageResetCoroutine = StartCoroutine(ForceDamageReset());
    }
    
    private IEnumerator ForceDamageReset()
    {
        yield return new WaitForSecondsRealtime(maxDamageTime);
        
        if (isDamaged && !isDead && !isLevelingUp)
        {
            Debug.Log("Force resetting damage state due to timeout");
            ForceResetToNormalState();
        }
    }
    
    private IEnumerator DamageAnimation()
    {
        if (isDead)
        {
            Debug.Log("Player died before damage animation start, aborting");
            yield break;
        }
        
        isDamaged = true;
        
        if (isDisplayingVideo)
        {
            StopVideo();
        }
        
        Sprite damagedSprite = currentCharacterData.damagedSprite;
        if (damagedSprite != null)
        {
            standingImageDisplay.sprite = damagedSprite;
            ShowSprite();
        }
        else
        {
            SetNormalImage();
        }
        
        if (enableBackgroundChange && backgroundImageDisplay != null)
        {
            Sprite damagedBackgroundSprite = characterData.GetBackgroundSprite(currentCharacterNumber, true, false, false);
            if (damagedBackgroundSprite != null && damagedBackgroundSprite != backgroundImageDisplay.sprite)
            {
                backgroundImageDisplay.sprite = damagedBackgroundSprite;
            }
        }
        
        // 立ち絵用のクロマキー設定を更新
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
        
        float elapsed = 0f;
        while (elapsed < damageDisplayTime)
        {
            if (isDead)
            {
                Debug.Log("Player died during damage animation, stopping immediately");
                yield break;
            }
            
            if (IsAnyUIWindowOpen() || isLevelingUp)
            {
                Debug.Log("UI window opened or level up started during damage animation, stopping");
                break;
            }
            
            float normalizedTime = elapsed / damageDisplayTime;
            float shakeValue = shakeAnimation.Evaluate(normalizedTime) * shakeIntensity;
            
            Vector2 shakeOffset = new Vector2(
                Random.Range(-shakeValue, shakeValue),
                Random.Range(-shakeValue, shakeValue)
            );
            
            standingImageDisplay.rectTransform.anchoredPosition = normalAnchoredPosition + shakeOffset;
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        if (!isDead && !isLevelingUp)
        {
            Debug.Log("Damage animation completed normally, resetting to normal state");
            ForceResetToNormalState();
        }
        else
        {
            Debug.Log($"Damage animation ended but state changed - isDead:{isDead}, isLevelingUp:{isLevelingUp}");
        }
    }
    
    private void ForceResetToNormalState()
    {
        if (standingImageDisplay == null || currentCharacterData == null)
        {
            return;
        }
        
        if (isDead || isLevelingUp)
        {
            Debug.Log($"ForceResetToNormalState aborted - isDead:{isDead}, isLevelingUp:{isLevelingUp}");
            return;
        }
        
        Debug.Log("ForceResetToNormalState: Executing normal state reset");
        
        standingImageDisplay.rectTransform.anchoredPosition = normalAnchoredPosition;
        isDamaged = false;
        
        SetNormalImage();
        // レベルアップ・死亡時のサイズから通常時のサイズに戻す
        AdjustStandingImageSize();
        
        if (enableBackgroundChange && backgroundImageDisplay != null)
        {
            Sprite normalBackgroundSprite = characterData.GetBackgroundSprite(currentCharacterNumber, false, false, false);
            if (normalBackgroundSprite != null)
            {
                backgroundImageDisplay.sprite = normalBackgroundSprite;
            }
        }
        
        if (enableFrameChange && frameImageDisplay != null)
        {
            Sprite normalFrameSprite = characterData.GetFrameSprite(currentCharacterNumber, false, false);
            if (normalFrameSprite != null)
            {
                frameImageDisplay.sprite = normalFrameSprite;
            }
        }
        
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
        
        Color resetColor = standingImageDisplay.color;
        resetColor.a = 1f;
        standingImageDisplay.color = resetColor;
        
        standingImageDisplay.transform.localScale = originalScale;
        
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
            damageAnimationCoroutine = null;
        }
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
            forceDamageResetCoroutine = null;
        }
    }
    
    private void SetNormalImage()
    {
        Debug.Log($"SetNormalImage called - isDead:{isDead}, isLevelingUp:{isLevelingUp}, isDamaged:{isDamaged}, enableVideoSupport:{enableVideoSupport}");
        
        // 死亡時は通常画像に戻さない
        if (isDead) 
        {
            Debug.Log("SetNormalImage aborted: Player is dead");
            return;
        }
        
        // レベルアップ時は通常画像に戻さない
        if (isLevelingUp) 
        {
            Debug.Log("SetNormalImage aborted: Player is leveling up");
            return;
        }
        
        Debug.Log($"HasNormalVideoClip: {characterData.HasNormalVideoClip(currentCharacterNumber)}, currentCharacterNumber: {currentCharacterNumber}");
        
        // Try to play video first if conditions are met
        if (!isDead && !isLevelingUp && !isDamaged && enableVideoSupport && 
            characterData.HasNormalVideoClip(currentCharacterNumber))
        {
            Debug.Log("Conditions met for video playback, calling PlayVideo()");
            PlayVideo();
            return;
        }
        
        // Fall back to normal sprite
        Debug.Log("Video conditions not met, using sprite instead");
        if (currentCharacterData?.normalSprite != null)
        {
            standingImageDisplay.sprite = currentCharacterData.normalSprite;
            ShowSprite();
        }
        else
        {
            Debug.LogWarning($"Normal sprite not found for character {currentCharacterNumber}");
        }
    }
    
    private void CreateRenderTextureForVideo(VideoClip clip)
    {
        // Release existing texture if any
        if (videoTexture != null)
        {
            videoTexture.Release();
            Destroy(videoTexture);
            videoTexture = null;
        }
        
        // Get video dimensions from the clip
        int width = 1920;  // Default fallback
        int height = 1080; // Default fallback
        
        // Try to get actual video dimensions
        try
        {
            if (clip.width > 0 && clip.height > 0)
            {
                width = (int)clip.width;
                height = (int)clip.height;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"Could not get video dimensions from clip: {e.Message}. Using default.");
        }
        
        Debug.Log($"Creating RenderTexture for video: {width}x{height}");
        
        // Create new RenderTexture with actual video dimensions
        videoTexture = new RenderTexture(width, height, 0);
        videoTexture.name = "VideoTexture_" + clip.name;
        
        // Assign to both VideoPlayer and RawImage
        videoPlayer.targetTexture = videoTexture;
        videoDisplay.texture = videoTexture;
    }
    
    private IEnumerator WaitForVideoPreparationAndPlay()
    {
        Debug.Log("Waiting for video preparation...");
        
        // Wait for video to be prepared
        videoPlayer.Prepare();
        float timeout = 5f; // 5 second timeout
        float elapsed = 0f;
        
        while (!videoPlayer.isPrepared && elapsed < timeout)
        {
            if (isDead)
            {
                Debug.Log("Player died during video preparation, aborting");
                yield break;
            }
            
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        if (!videoPlayer.isPrepared)
        {
            Debug.LogError("Video preparation timed out!");
            yield break;
        }
        
        if (isDead)
        {
            Debug.Log("Player died after video preparation, aborting");
            yield break;
        }
        
        Debug.Log($"Video prepared successfully. Dimensions: {videoPlayer.width}x{videoPlayer.height}");
        
        // Now recreate RenderTexture with actual video dimensions if needed
        if (videoPlayer.width > 0 && videoPlayer.height > 0)
        {
            int actualWidth = (int)videoPlayer.width;
            int actualHeight = (int)videoPlayer.height;
            
            // Check if current texture has wrong dimensions
            if (videoTexture.width != actualWidth || videoTexture.height != actualHeight)
            {
                Debug.Log($"Recreating RenderTexture with actual video size: {actualWidth}x{actualHeight}");
                
                videoTexture.Release();
                Destroy(videoTexture);
                
                videoTexture = new RenderTexture(actualWidth, actualHeight, 0);
                videoTexture.name = "VideoTexture_" + videoPlayer.clip.name + "_Actual";
                
                videoPlayer.targetTexture = videoTexture;
                videoDisplay.texture = videoTexture;
            }
        }
        
        // 準備中にダメージやレベルアップの画像に切り替わった場合も動画を表示しない
        if (isDead || isDamaged || isLevelingUp)
        {
            Debug.Log("Player died, was damaged or leveled up before video start, aborting");
            yield break;
        }
        
        // Hide sprite and show video
        standingImageDisplay.gameObject.SetActive(false);
        videoDisplay.gameObject.SetActive(true);
        
        // Ensure video display has proper color
        videoDisplay.color = Color.white;
        
        // Adjust video size based on actual video dimensions
        AdjustVideoSizeBasedOnActualDimensions();
        
        // クロマキー設定を適用
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
        
        // Play the video
        videoPlayer.Play();
        isDisplayingVideo = true;
        
        Debug.Log($"=== PlayVideo() COMPLETE - Playing: {videoPlayer.clip.name} ===");
    }
    
    private void AdjustVideoSizeBasedOnActualDimensions()
    {
        if (videoDisplay == null || !videoPlayer.isPrepared) return;
        
        RectTransform videoRect = videoDisplay.rectTransform;
        RectTransform containerRect = GetComponent<RectTransform>();
        
        // Get video-specific scaling and offset
        float currentScale = characterData.GetVideoScale(currentCharacterNumber, isDead, isLevelingUp);
        Vector2 currentOffset = characterData.GetVideoOffset(currentCharacterNumber, isDead, isLevelingUp);
        
        Debug.Log($"Adjusting video size with scale: {currentScale}, offset: {currentOffset}");
        
        // Apply video-specific scaling to available area
        float availableWidth = containerRect.rect.width * currentScale;
        float availableHeight = containerRect.rect.height * currentScale;
        
        // Get actual video dimensions
        float videoWidth = videoPlayer.width;
        float videoHeight = videoPlayer.height;
        float videoAspectRatio = videoHeight / videoWidth;
        
        Debug.Log($"Video actual size: {videoWidth}x{videoHeight}, aspect ratio: {videoAspectRatio:F3}");
        Debug.Log($"Available area with video scale: {availableWidth}x{availableHeight}");
        
        // Calculate display size maintaining aspect ratio
        float targetWidth = availableWidth;
        float targetHeight = targetWidth * videoAspectRatio;
        
        if (targetHeight > availableHeight)
        {
            targetHeight = availableHeight;
            targetWidth = targetHeight / videoAspectRatio;
        }
        
        Debug.Log($"Calculated video display size: {targetWidth}x{targetHeight}");
        
        videoRect.sizeDelta = new Vector2(targetWidth, targetHeight);
        
        Vector2 basePosition = originalAnchoredPosition;
        // Apply video-specific offset
        videoRect.anchoredPosition = new Vector2(
            basePosition.x + currentOffset.x,
            basePosition.y + currentOffset.y
        );
        
        Debug.Log($"Final video position: {videoRect.anchoredPosition}, size: {videoRect.sizeDelta}");
    }
    
    private void PlayVideo()
    {
        Debug.Log("=== PlayVideo() START ===");
        
        // 死亡中は動画再生しない
        if (isDead) 
        {
            Debug.Log("PlayVideo() ABORT: Player is dead");
            return;
        }
        
        if (!enableVideoSupport)
        {
            Debug.Log("PlayVideo() ABORT: Video support disabled");
            return;
        }
        
        // Initialize video components if not already done
        if (videoPlayer == null || videoDisplay == null)
        {
            Debug.Log("Initializing video components...");
            InitializeVideoComponents();
        }
        
        if (videoPlayer == null || videoDisplay == null)
        {
            Debug.Log("PlayVideo() ABORT: Components still null after init");
            return;
        }
        
        VideoClip normalVideoClip = characterData.GetNormalVideoClip(currentCharacterNumber);
        if (normalVideoClip == null)
        {
            Debug.Log("PlayVideo() ABORT: No video clip");
            return;
        }
        
        Debug.Log($"Video clip: {normalVideoClip.name}");
        
        // Set up VideoPlayer
        videoPlayer.clip = normalVideoClip;
        
        // Create RenderTexture with actual video dimensions
        CreateRenderTextureForVideo(normalVideoClip);
        
        // 音声設定を適用
        bool loop;
        float volume, speed;
        if (characterData.GetVideoSettings(currentCharacterNumber, out loop, out volume, out speed))
        {
            videoPlayer.isLooping = loop;
            // Directモードでは音量設定は使用されない（音質劣化を防ぐため）
            videoPlayer.playbackSpeed = speed;
            
            Debug.Log($"Settings applied - Loop: {loop}, Volume: {volume}, Speed: {speed}");
        }
        
        // Start the video coroutine which handles preparation and playback
        StartCoroutine(WaitForVideoPreparationAndPlay());
    }
    
    private void StopVideo()
    {
        if (videoPlayer != null && videoPlayer.isPlaying)
        {
            videoPlayer.Stop();
        }
        
        if (videoDisplay != null)
        {
            videoDisplay.gameObject.SetActive(false);
        }
        
        isDisplayingVideo = false;
    }
    
    private void ShowSprite()
    {
        // Ensure sprite display is visible
        standingImageDisplay.gameObject.SetActive(true);
        
        // Ensure sprite has proper color
        standingImageDisplay.color = Color.white;
        
        // Hide video display
        StopVideo();
        
        // クロマキー設定を適用
        if (enableChromaKey)
        {
            UpdateChromaKeySettings();
        }
    }
    
    public void TriggerRevive()
    {
        OnPlayerRevived();
    }
    
    public void TriggerLevelUpEffect()
    {
        if (!enableLevelUpSprites || currentCharacterData == null || isDead)
            return;
            
        Debug.Log("Standing Image Manager: Manual level up effect triggered");
        
        if (characterData.HasLevelUpSprite(currentCharacterNumber))
        {
            if (enableLevelUpEffect)
            {
                if (levelUpEffectCoroutine != null)
                    StopCoroutine(levelUpEffectCoroutine);
                    
                levelUpEffectCoroutine = StartCoroutine(LevelUpEffect());
            }
            else
            {
                TriggerLevelUpSpriteChange();
            }
        }
        else
        {
            Debug.LogWarning($"No level up sprite set for character {currentCharacterNumber}");
        }
    }
    
    [ContextMenu("Force Apply Aspect Ratio Settings")]
    public void ForceApplyAspectRatioSettings()
    {
        InitializeStandingImageSettings();
        AdjustStandingImageSize();
        Debug.Log("Aspect ratio settings forcibly applied");
    }
    
    // 📱 クロマキー設定のデバッグ・制御用メソッド
    [ContextMenu("Force Apply Chroma Key Settings")]
    public void ForceApplyChromaKeySettings()
    {
        UpdateChromaKeySettings();
        Debug.Log("Chroma key settings forcibly applied");
    }
    
    [ContextMenu("Reset Chroma Key Settings")]
    public void ResetChromaKeySettings()
    {
        if (!enableChromaKey || characterData == null) return;
        
        Color defaultColor = characterData.defaultChromaKeyColor;
        float defaultThreshold = characterData.defaultChromaKeyThreshold;
        float defaultSmoothness = characterData.defaultChromaKeySmoothness;
        
        if (standingImageMaterialInstance != null)
        {
            ApplyChromaKeyToMaterial(standingImageMaterialInstance, defaultColor, defaultThreshold, defaultSmoothness);
        }
        
        if (videoDisplayMaterialInstance != null)
        {
            ApplyChromaKeyToMaterial(videoDisplayMaterialInstance, defaultColor, defaultThreshold, defaultSmoothness);
        }
        
        Debug.Log("Chroma key settings reset to default values");
    }
    
    [ContextMenu("Show Current Chroma Key Settings")]
    public void ShowCurrentChromaKeySettings()
    {
        if (!enableChromaKey)
        {
            Debug.Log("Chroma key is disabled");
            return;
        }
        
        Debug.Log("=== Current Chroma Key Settings ===");
        Debug.Log($"Chroma Key Enabled: {enableChromaKey}");
        Debug.Log($"Standing Image Material: {(standingImageMaterial != null ? standingImageMaterial.name : "None")}");
        Debug.Log($"Video Display Material: {(videoDisplayMaterial != null ? videoDisplayMaterial.name : "None")}");
        Debug.Log($"Standing Image Material Instance: {(standingImageMaterialInstance != null ? standingImageMaterialInstance.name : "None")}");
        Debug.Log($"Video Display Material Instance: {(videoDisplayMaterialInstance != null ? videoDisplayMaterialInstance.name : "None")}");
        
        if (characterData != null && currentCharacterNumber != -1)
        {
            Color chromaKeyColor;
            float threshold, smoothness;
            bool hasCustomSettings = characterData.GetChromaKeySettings(
                currentCharacterNumber, 
                out chromaKeyColor, 
                out threshold, 
                out smoothness, 
                isDamaged, 
                isDead, 
                isLevelingUp
            );
            
            Debug.Log($"Character {currentCharacterNumber} Chroma Key Settings:");
            Debug.Log($"  Has Custom Settings: {hasCustomSettings}");
            Debug.Log($"  Color: {chromaKeyColor}");
            Debug.Log($"  Threshold: {threshold:F3}");
            Debug.Log($"  Smoothness: {smoothness:F3}");
            Debug.Log($"  Current States: Damaged={isDamaged}, Dead={isDead}, LevelUp={isLevelingUp}");
            
            // マテリアルの実際の値も表示
            if (standingImageMaterialInstance != null && IsChromaKeyMaterial(standingImageMaterialInstance))
            {
                Color actualColor = standingImageMaterialInstance.GetColor(ChromaKeyColorProperty);
                float actualThreshold = standingImageMaterialInstance.GetFloat(ThresholdProperty);
                float actualSmoothness = standingImageMaterialInstance.GetFloat(SmoothnessProperty);
                
                Debug.Log($"Standing Material Actual Values: Color={actualColor}, Threshold={actualThreshold:F3}, Smoothness={actualSmoothness:F3}");
            }
        }
    }
    
    [ContextMenu("Show Chroma Key Setup Guide")]
    public void ShowChromaKeySetupGuide()
    {
        Debug.Log("=== Chroma Key Setup Guide ===");
        Debug.Log("1. Create materials using the ChromaKeyShader:");
        Debug.Log("   - Right-click in Project > Create > Material");
        Debug.Log("   - Set Shader to 'Custom/ChromaKeyShaderWithMask'");
        Debug.Log("   - Create one for sprites, one for videos (if using)");
        Debug.Log("2. Assign materials to this component:");
        Debug.Log("   - Drag sprite material to 'Standing Image Material'");
        Debug.Log("   - Drag video material to 'Video Display Material' (if using videos)");
        Debug.Log("3. Configure chroma key settings in Character Standing Data:");
        Debug.Log("   - Open your Character Standing Database asset");
        Debug.Log("   - For each character, enable 'Use Custom Chroma Key'");
        Debug.Log("   - Set Chroma Key Color (color to make transparent)");
        Debug.Log("   - Adjust Threshold and Smoothness values");
        Debug.Log("4. Optional: Configure state-specific settings:");
        Debug.Log("   - Set different chroma key for damaged/death/levelup states");
        Debug.Log("5. Enable 'Enable Chroma Key' in this component");
        Debug.Log("6. Test with 'Force Apply Chroma Key Settings'");
        Debug.Log("");
        Debug.Log("Current Status:");
        Debug.Log($"  - Enable Chroma Key: {enableChromaKey}");
        Debug.Log($"  - Standing Image Material assigned: {standingImageMaterial != null}");
        Debug.Log($"  - Video Display Material assigned: {videoDisplayMaterial != null}");
        Debug.Log($"  - Standing Image Material Instance created: {standingImageMaterialInstance != null}");
        Debug.Log($"  - Video Display Material Instance created: {videoDisplayMaterialInstance != null}");
    }
    
    [ContextMenu("Validate Chroma Key Materials")]
    public void ValidateChromaKeyMaterials()
    {
        Debug.Log("=== Chroma Key Materials Validation ===");
        
        bool hasError = false;
        bool hasWarning = false;
        
        if (!enableChromaKey)
        {
            Debug.Log("Chroma key is disabled. No validation needed.");
            return;
        }
        
        // 立ち絵用マテリアルの検証
        if (standingImageMaterial == null)
        {
            Debug.LogError("✗ Standing Image Material is not assigned!");
            hasError = true;
        }
        else
        {
            Debug.Log($"✓ Standing Image Material assigned: {standingImageMaterial.name}");
            
            if (!IsChromaKeyMaterial(standingImageMaterial))
            {
                Debug.LogWarning($"⚠ Standing Image Material '{standingImageMaterial.name}' doesn't appear to use a chroma key shader!");
                hasWarning = true;
            }
            else
            {
                Debug.Log($"✓ Standing Image Material uses chroma key shader: {standingImageMaterial.shader.name}");
            }
        }
        
        // 動画用マテリアルの検証
        if (enableVideoSupport)
        {
            if (videoDisplayMaterial == null)
            {
                Debug.LogError("✗ Video Display Material is not assigned (required when video support is enabled)!");
                hasError = true;
            }
            else
            {
                Debug.Log($"✓ Video Display Material assigned: {videoDisplayMaterial.name}");
                
                if (!IsChromaKeyMaterial(videoDisplayMaterial))
                {
                    Debug.LogWarning($"⚠ Video Display Material '{videoDisplayMaterial.name}' doesn't appear to use a chroma key shader!");
                    hasWarning = true;
                }
                else
                {
                    Debug.Log($"✓ Video Display Material uses chroma key shader: {videoDisplayMaterial.shader.name}");
                }
            }
        }
        
        // マテリアルインスタンスの検証
        if (standingImageMaterialInstance != null)
        {
            Debug.Log($"✓ Standing Image Material Instance exists: {standingImageMaterialInstance.name}");
        }
        
        if (videoDisplayMaterialInstance != null)
        {
            Debug.Log($"✓ Video Display Material Instance exists: {videoDisplayMaterialInstance.name}");
        }
        
        // UI要素の確認
        if (standingImageDisplay != null)
        {
            if (standingImageDisplay.material == standingImageMaterialInstance)
            {
                Debug.Log("✓ Standing Image Display is using the correct material instance");
            }
            else
            {
                Debug.LogWarning("⚠ Standing Image Display is not using the material instance!");
                hasWarning = true;
            }
        }
        
        if (videoDisplay != null)
        {
            if (videoDisplay.material == videoDisplayMaterialInstance)
            {
                Debug.Log("✓ Video Display is using the correct material instance");
            }
            else
            {
                Debug.LogWarning("⚠ Video Display is not using the material instance!");
                hasWarning = true;
            }
        }
        
        // キャラクター設定の確認
        if (characterData != null && currentCharacterNumber != -1)
        {
            bool hasCustomSettings = characterData.HasCustomChromaKeySettings(currentCharacterNumber);
            Debug.Log($"Current character ({currentCharacterNumber}) has custom chroma key settings: {hasCustomSettings}");
        }
        
        // 総合評価
        if (!hasError && !hasWarning)
        {
            Debug.Log("✓ All chroma key materials are properly configured!");
        }
        else if (!hasError)
        {
            Debug.Log("Chroma key materials are functional but have some warnings.");
        }
        else
        {
            Debug.LogError("Chroma key materials setup has errors that need to be fixed!");
        }
    }
    
    [ContextMenu("Show Manual Setup Guide")]
    public void ShowManualSetupGuide()
    {
        Debug.Log("=== SVR_StandingImageManager Manual Setup Guide ===");
        Debug.Log("1. Create a VideoPlayer component (Add Component > Video > Video Player)");
        Debug.Log("2. Create a RawImage for video display:");
        Debug.Log("   - Right-click in Hierarchy > UI > Raw Image");
        Debug.Log("   - Position it where you want the video to appear");
        Debug.Log("   - Make sure it's a child of a Canvas");
        Debug.Log("3. Assign both components to this SVR_StandingImageManager:");
        Debug.Log("   - Drag VideoPlayer to 'Video Player' field");
        Debug.Log("   - Drag RawImage to 'Video Display' field");
        Debug.Log("4. Configure VideoPlayer settings:");
        Debug.Log("   - Render Mode: Render Texture");
        Debug.Log("   - Aspect Ratio: Fit Inside");
        Debug.Log("   - Play On Awake: FALSE");
        Debug.Log("5. Enable Video Support in this component");
        Debug.Log("6. Assign video clips to your Character Standing Data");
        Debug.Log("");
        Debug.Log("Current Status:");
        Debug.Log($"  - Enable Video Support: {enableVideoSupport}");
        Debug.Log($"  - Video Player assigned: {videoPlayer != null}");
        Debug.Log($"  - Video Display assigned: {videoDisplay != null}");
        Debug.Log($"  - Standing Image Display assigned: {standingImageDisplay != null}");
        Debug.Log($"  - Character Data assigned: {characterData != null}");
    }
    
    [ContextMenu("Validate Video Components Setup")]
    public void ValidateVideoComponentsSetup()
    {
        Debug.Log("=== Video Components Validation ===");
        
        if (!enableVideoSupport)
        {
            Debug.Log("Video support is disabled. No validation needed.");
            return;
        }
        
        bool hasError = false;
        bool hasWarning = false;
        
        // VideoPlayer validation
        if (videoPlayer == null)
        {
            Debug.LogError("✗ VideoPlayer is not assigned!");
            hasError = true;
        }
        else
        {
            Debug.Log($"✓ VideoPlayer assigned: {videoPlayer.name}");
            
            if (videoPlayer.renderMode != VideoRenderMode.RenderTexture)
            {
                Debug.LogWarning($"⚠ VideoPlayer render mode is {videoPlayer.renderMode}, should be RenderTexture");
                hasWarning = true;
            }
            
            if (videoPlayer.playOnAwake)
            {
                Debug.LogWarning("⚠ VideoPlayer 'Play On Awake' should be disabled");
                hasWarning = true;
            }
        }
        
        // VideoDisplay validation
        if (videoDisplay == null)
        {
            Debug.LogError("✗ Video Display (RawImage) is not assigned!");
            hasError = true;
        }
        else
        {
            Debug.Log($"✓ Video Display assigned: {videoDisplay.name}");
            
            Canvas canvas = videoDisplay.GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                Debug.LogWarning("⚠ Video Display is not under a Canvas!");
                hasWarning = true;
            }
            else
            {
                Debug.Log($"✓ Video Display is under Canvas: {canvas.name}");
            }
        }
        
        // Connection check
        if (videoPlayer != null && videoDisplay != null)
        {
            if (videoPlayer.targetTexture == null)
            {
                Debug.LogWarning("⚠ VideoPlayer has no target RenderTexture assigned");
                hasWarning = true;
            }
            else if (videoDisplay.texture != videoPlayer.targetTexture)
            {
                Debug.LogWarning("⚠ RawImage texture doesn't match VideoPlayer's target texture");
                hasWarning = true;
            }
            else
            {
                Debug.Log("✓ RenderTexture setup is correct");
            }
        }
        
        // Overall assessment
        if (!hasError && !hasWarning)
        {
            Debug.Log("✓ All video components are properly configured!");
        }
        else if (!hasError)
        {
            Debug.Log("Video components are functional but have some warnings.");
        }
        else
        {
            Debug.LogError("Video components setup has errors that need to be fixed!");
        }
    }
    
    [ContextMenu("Debug VideoPlayer State")]
    public void DebugVideoPlayerState()
    {
        Debug.Log("=== VideoPlayer Detailed Debug ===");
        
        if (videoPlayer != null)
        {
            Debug.Log($"VideoPlayer exists: True");
            Debug.Log($"VideoPlayer.clip: {(videoPlayer.clip != null ? videoPlayer.clip.name : "NULL")}");
            Debug.Log($"VideoPlayer.isPlaying: {videoPlayer.isPlaying}");
            Debug.Log($"VideoPlayer.isPaused: {videoPlayer.isPaused}");
            Debug.Log($"VideoPlayer.isLooping: {videoPlayer.isLooping}");
            Debug.Log($"VideoPlayer.playbackSpeed: {videoPlayer.playbackSpeed}");
            Debug.Log($"VideoPlayer.renderMode: {videoPlayer.renderMode}");
            Debug.Log($"VideoPlayer.targetTexture: {(videoPlayer.targetTexture != null ? "Set" : "NULL")}");
            Debug.Log($"VideoPlayer.isPrepared: {videoPlayer.isPrepared}");
            Debug.Log($"VideoPlayer.canStep: {videoPlayer.canStep}");
            Debug.Log($"VideoPlayer.length: {videoPlayer.length}");
            Debug.Log($"VideoPlayer.frame: {videoPlayer.frame}");
            Debug.Log($"VideoPlayer.frameCount: {videoPlayer.frameCount}");
        }
        else
        {
            Debug.Log("VideoPlayer: NULL");
        }
        
        if (videoDisplay != null)
        {
            Debug.Log($"VideoDisplay exists: True");
            Debug.Log($"VideoDisplay.gameObject.activeInHierarchy: {videoDisplay.gameObject.activeInHierarchy}");
            Debug.Log($"VideoDisplay.texture: {(videoDisplay.texture != null ? "Set" : "NULL")}");
            Debug.Log($"VideoDisplay.color: {videoDisplay.color}");
        }
        else
        {
            Debug.Log("VideoDisplay: NULL");
        }
        
        if (videoTexture != null)
        {
            Debug.Log($"VideoTexture exists: True ({videoTexture.width}x{videoTexture.height})");
            Debug.Log($"VideoTexture.isCreated: {videoTexture.IsCreated()}");
        }
        else
        {
            Debug.Log("VideoTexture: NULL");
        }
        
        // Sprite display status
        if (standingImageDisplay != null)
        {
            Debug.Log($"StandingImageDisplay.gameObject.activeInHierarchy: {standingImageDisplay.gameObject.activeInHierarchy}");
        }
        
        Debug.Log($"isDisplayingVideo: {isDisplayingVideo}");
    }
    
    [ContextMenu("Show Current Status")]
    public void ShowCurrentStatus()
    {
        Debug.Log("=== Standing Image Manager Status ===");
        Debug.Log($"Current Character: {currentCharacterNumber}");
        Debug.Log($"Is Damaged: {isDamaged}");
        Debug.Log($"Is Dead: {isDead}");
        Debug.Log($"Is Leveling Up: {isLevelingUp}");
        Debug.Log($"Is Displaying Video: {isDisplayingVideo}");
        Debug.Log($"Video Support Enabled: {enableVideoSupport}");
        Debug.Log($"Chroma Key Enabled: {enableChromaKey}");
        Debug.Log($"Has Video for Current Character: {(enableVideoSupport && currentCharacterNumber > 0 ? characterData.HasNormalVideoClip(currentCharacterNumber) : false)}");
        Debug.Log($"Has Custom Chroma Key for Current Character: {(enableChromaKey && currentCharacterNumber > 0 ? characterData.HasCustomChromaKeySettings(currentCharacterNumber) : false)}");
        Debug.Log($"Level Up Sprites Enabled: {enableLevelUpSprites}");
        Debug.Log($"Auto Level Up Detection Enabled: {enableAutoLevelUpDetection}");
        Debug.Log($"Death Detection Enabled: {enableDeathDetection}");
        Debug.Log($"Revive Detection Enabled: {enableReviveDetection}");
        Debug.Log($"Level Up Effect Enabled: {enableLevelUpEffect}");
        Debug.Log($"Monster Survivors Integration Enabled: {enableMonsterSurvivorsIntegration}");
        Debug.Log($"Any UI Window Open: {IsAnyUIWindowOpen()}");
        Debug.Log($"Damage Animation Running: {damageAnimationCoroutine != null}");
        Debug.Log($"Death Animation Running: {deathAnimationCoroutine != null}");
        Debug.Log($"Level Up Effect Running: {levelUpEffectCoroutine != null}");
        Debug.Log($"Experience Manager Connected: {experienceManager != null}");
        Debug.Log($"Player Behavior Found: {playerBehavior != null}");
        Debug.Log($"Has Level Up Sprite: {(currentCharacterNumber != -1 ? characterData.HasLevelUpSprite(currentCharacterNumber) : false)}");
        
        // Video specific status
        Debug.Log($"VideoPlayer Assigned: {videoPlayer != null}");
        Debug.Log($"VideoDisplay Assigned: {videoDisplay != null}");
        Debug.Log($"Video Texture Created: {videoTexture != null}");
        Debug.Log($"Standing Image Material Instance: {standingImageMaterialInstance != null}");
        Debug.Log($"Video Display Material Instance: {videoDisplayMaterialInstance != null}");
    }
    
    [ContextMenu("Show Video Status")]
    public void ShowVideoStatus()
    {
        Debug.Log("=== Video Status ===");
        Debug.Log($"Video Support Enabled: {enableVideoSupport}");
        Debug.Log($"VideoPlayer: {(videoPlayer != null ? videoPlayer.name : "None")}");
        Debug.Log($"VideoDisplay: {(videoDisplay != null ? videoDisplay.name : "None")}");
        Debug.Log($"Video Texture: {(videoTexture != null ? $"Created ({videoTexture.width}x{videoTexture.height})" : "None")}");
        Debug.Log($"Is Displaying Video: {isDisplayingVideo}");
        Debug.Log($"Video Playing: {(videoPlayer != null ? videoPlayer.isPlaying : false)}");
        
        if (currentCharacterNumber > 0 && characterData != null)
        {
            Debug.Log($"Current Character Has Video: {characterData.HasNormalVideoClip(currentCharacterNumber)}");
            
            VideoClip clip = characterData.GetNormalVideoClip(currentCharacterNumber);
            if (clip != null)
            {
                Debug.Log($"Video Clip: {clip.name} ({clip.length:F1}s)");
                
                bool loop;
                float volume, speed;
                if (characterData.GetVideoSettings(currentCharacterNumber, out loop, out volume, out speed))
                {
                    Debug.Log($"Video Settings - Loop: {loop}, Volume: {volume:F1}, Speed: {speed:F1}");
                }
            }
        }
    }
    
    [ContextMenu("Show Monster Survivors Integration Status")]
    public void ShowMonsterSurvivorsIntegrationStatus()
    {
        Debug.Log("=== Monster Survivors Integration Status ===");
        Debug.Log($"Integration Enabled: {enableMonsterSurvivorsIntegration}");
        Debug.Log($"Debug Sync Enabled: {debugMonsterSurvivorsSync}");
        Debug.Log($"Player Behavior Found: {playerBehavior != null}");
        
        try
        {
            var saveManager = GameController.SaveManager;
            if (saveManager != null)
            {
                var charactersSave = saveManager.GetSave<CharactersSave>("Characters");
                if (charactersSave != null)
                {
                    int monsterSurvivorsCharacterId = charactersSave.SelectedCharacterId;
                    Debug.Log($"Monster Survivors Character ID: {monsterSurvivorsCharacterId}");
                    Debug.Log($"Standing Image Character Number: {monsterSurvivorsCharacterId + 1}");
                }
                else
                {
                    Debug.Log("CharactersSave not found");
                }
            }
            else
            {
                Debug.Log("SaveManager not found");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"Error accessing Monster Survivors save: {ex.Message}");
        }
        
        Debug.Log($"PlayerPrefs Selected Character: {PlayerPrefs.GetInt("SelectedCharacter", -1)}");
        Debug.Log($"Current Character Number: {currentCharacterNumber}");
    }
    
    [ContextMenu("Open Character Standing Data")]
    private void OpenCharacterStandingData()
    {
        if (characterData != null)
        {
            #if UNITY_EDITOR
            // Unityエディタでスクリプタブルオブジェクトを選択状態にする
            UnityEditor.Selection.activeObject = characterData;
            #endif
        }
        else
        {
            Debug.LogWarning("Character Data is not assigned!");
        }
    }
    
    [ContextMenu("Show Current Character Info")]
    private void ShowCurrentCharacterInfo()
    {
        if (currentCharacterData != null)
        {
            Debug.Log($"Current Character: {currentCharacterData.characterName} (Number: {currentCharacterData.characterNumber})");
            Debug.Log($"Normal Sprite: {(currentCharacterData.normalSprite != null ? currentCharacterData.normalSprite.name : "None")}");
            Debug.Log($"Normal Video: {(currentCharacterData.normalVideoClip != null ? currentCharacterData.normalVideoClip.name : "None")}");
            Debug.Log($"Damage Sprite: {(currentCharacterData.damagedSprite != null ? currentCharacterData.damagedSprite.name : "None")}");
            Debug.Log($"Death Sprite: {(currentCharacterData.deathSprite != null ? currentCharacterData.deathSprite.name : "None")}");
            Debug.Log($"Level Up Sprite: {(currentCharacterData.levelUpSprite != null ? currentCharacterData.levelUpSprite.name : "None")}");
            Debug.Log($"Background Sprite: {(currentCharacterData.backgroundSprite != null ? currentCharacterData.backgroundSprite.name : "None")}");
            Debug.Log($"Frame Sprite: {(currentCharacterData.frameSprite != null ? currentCharacterData.frameSprite.name : "None")}");
            Debug.Log($"Sprite Scale: {currentCharacterData.standingImageScale}, Offset: {currentCharacterData.standingImageOffset}");
            Debug.Log($"Level Up Scale: {currentCharacterData.levelUpImageScale}, Level Up Offset: {currentCharacterData.levelUpImageOffset}");
            Debug.Log($"Death Scale: {currentCharacterData.deathImageScale}, Death Offset: {currentCharacterData.deathImageOffset}");
            Debug.Log($"Video Settings - Loop: {currentCharacterData.loopVideo}, Volume: {currentCharacterData.videoVolume}, Speed: {currentCharacterData.videoPlaybackSpeed}");
            Debug.Log($"Video Scale: {currentCharacterData.videoScale}, Video Offset: {currentCharacterData.videoOffset}");
            Debug.Log($"Level Up Video Scale: {currentCharacterData.levelUpVideoScale}, Level Up Video Offset: {currentCharacterData.levelUpVideoOffset}");
            Debug.Log($"Death Video Scale: {currentCharacterData.deathVideoScale}, Death Video Offset: {currentCharacterData.deathVideoOffset}");
            Debug.Log($"Use Custom Chroma Key: {currentCharacterData.useCustomChromaKey}");
            Debug.Log($"Chroma Key Color: {currentCharacterData.chromaKeyColor}, Threshold: {currentCharacterData.chromaKeyThreshold}, Smoothness: {currentCharacterData.chromaKeySmoothness}");
            
            // Show current active video scaling
            float currentVideoScale = characterData.GetVideoScale(currentCharacterNumber, isDead, isLevelingUp);
            Vector2 currentVideoOffset = characterData.GetVideoOffset(currentCharacterNumber, isDead, isLevelingUp);
            Debug.Log($"Current Active Video Scale: {currentVideoScale}, Current Active Video Offset: {currentVideoOffset}");
            
            // Show current active chroma key settings
            Color currentChromaKeyColor;
            float currentThreshold, currentSmoothness;
            bool hasChromaKeySettings = characterData.GetChromaKeySettings(currentCharacterNumber, 
                out currentChromaKeyColor, out currentThreshold, out currentSmoothness, 
                isDamaged, isDead, isLevelingUp);
            Debug.Log($"Current Active Chroma Key - Custom: {hasChromaKeySettings}, Color: {currentChromaKeyColor}, Threshold: {currentThreshold:F3}, Smoothness: {currentSmoothness:F3}");
        }
        else
        {
            Debug.Log("No character data loaded");
        }
    }

    [ContextMenu("Show UI Monitor Status")]
    private void ShowUIMonitorStatus()
    {
        Debug.Log("=== UI Monitor Status ===");
        Debug.Log($"Abilities Window Open: {isAbilitiesWindowOpen}");
        Debug.Log($"Chest Window Open: {isChestWindowOpen}");
        Debug.Log($"Pause Window Open: {isPauseWindowOpen}");
        Debug.Log($"Any UI Window Open: {IsAnyUIWindowOpen()}");
        Debug.Log($"Is Damaged: {isDamaged}");
        Debug.Log($"Is Dead: {isDead}");
        Debug.Log($"Is Leveling Up: {isLevelingUp}");
        Debug.Log($"Damage Animation Running: {damageAnimationCoroutine != null}");
        Debug.Log($"Death Animation Running: {deathAnimationCoroutine != null}");
        Debug.Log($"Level Up Effect Running: {levelUpEffectCoroutine != null}");
        Debug.Log($"Force Reset Running: {forceDamageResetCoroutine != null}");
    }

    [ContextMenu("Force Sync From Monster Survivors")]
    public void ForceSyncFromMonsterSurvivors()
    {
        UpdateCharacterFromMonsterSurvivors();
        Debug.Log("SVR_StandingImageManager: Forced sync from Monster Survivors executed");
    }

    [ContextMenu("Test Toggle Video/Sprite")]
    public void TestToggleVideoSprite()
    {
        if (isDisplayingVideo)
        {
            StopVideo();
            if (currentCharacterData?.normalSprite != null)
            {
                standingImageDisplay.sprite = currentCharacterData.normalSprite;
                ShowSprite();
            }
            Debug.Log("Switched to Sprite display");
        }
        else
        {
            if (characterData.HasNormalVideoClip(currentCharacterNumber))
            {
                PlayVideo();
                Debug.Log("Switched to Video display");
            }
            else
            {
                Debug.Log("No video available for current character");
            }
        }
    }
    
    [ContextMenu("Test Video Scale Adjustment")]
    public void TestVideoScaleAdjustment()
    {
        if (!isDisplayingVideo || currentCharacterData == null)
        {
            Debug.LogWarning("No video currently displaying or no character data loaded");
            return;
        }
        
        AdjustVideoSizeBasedOnActualDimensions();
        
        float currentScale = characterData.GetVideoScale(currentCharacterNumber, isDead, isLevelingUp);
        Vector2 currentOffset = characterData.GetVideoOffset(currentCharacterNumber, isDead, isLevelingUp);
        
        Debug.Log($"Video scale adjustment applied. Current scale: {currentScale}, offset: {currentOffset}");
    }
    
    [ContextMenu("Show Video Scale Setup Guide")]
    public void ShowVideoScaleSetupGuide()
    {
        Debug.Log("=== Video Scale Setup Guide ===");
        Debug.Log("1. Open your Character Standing Data ScriptableObject");
        Debug.Log("2. Find the character you want to adjust");
        Debug.Log("3. In 'Video Display Settings' section:");
        Debug.Log("   - Set 'Video Scale' (0 = use sprite scale, >0 = custom scale)");
        Debug.Log("   - Set 'Video Offset' for position adjustment");
        Debug.Log("   - Set 'Level Up Video Scale' for level-up specific scaling");
        Debug.Log("   - Set 'Death Video Scale' for death-specific scaling");
        Debug.Log("4. Use 'Test Video Scale Adjustment' to preview changes");
        Debug.Log("5. Recommended workflow:");
        Debug.Log("   - Start with Video Scale = 0 (uses sprite scale)");
        Debug.Log("   - If video appears too large/small, set custom Video Scale");
        Debug.Log("   - Fine-tune with Video Offset if positioning is needed");
        Debug.Log("");
        
        if (currentCharacterData != null)
        {
            Debug.Log($"Current Character ({currentCharacterData.characterName}) Settings:");
            Debug.Log($"  Video Scale: {currentCharacterData.videoScale} (0 = uses sprite scale {currentCharacterData.standingImageScale})");
            Debug.Log($"  Video Offset: {currentCharacterData.videoOffset}");
            Debug.Log($"  Level Up Video Scale: {currentCharacterData.levelUpVideoScale}");
            Debug.Log($"  Death Video Scale: {currentCharacterData.deathVideoScale}");
            
            float effectiveScale = characterData.GetVideoScale(currentCharacterNumber, isDead, isLevelingUp);
            Debug.Log($"  Currently Effective Scale: {effectiveScale}");
        }
    }
    
    private void OnDestroy()
    {
        if (CharacterBehavior.OnPlayerTakeDamage != null)
        {
            CharacterBehavior.OnPlayerTakeDamage.RemoveListener(OnPlayerDamaged);
        }
        
        if (experienceManager != null)
        {
            experienceManager.onXpLevelChanged -= OnLevelChanged;
        }
        
        PlayerBehavior playerBehavior = FindObjectOfType<PlayerBehavior>();
        if (playerBehavior != null)
        {
            playerBehavior.onPlayerDied -= OnPlayerDied;
        }
        
        if (healthMonitoringCoroutine != null)
        {
            StopCoroutine(healthMonitoringCoroutine);
        }
        
        if (backgroundTransitionCoroutine != null)
        {
            StopCoroutine(backgroundTransitionCoroutine);
        }
        
        if (damageAnimationCoroutine != null)
        {
            StopCoroutine(damageAnimationCoroutine);
        }
        
        if (uiMonitoringCoroutine != null)
        {
            StopCoroutine(uiMonitoringCoroutine);
        }
        
        if (forceDamageResetCoroutine != null)
        {
            StopCoroutine(forceDamageResetCoroutine);
        }
        
        if (deathAnimationCoroutine != null)
        {
            StopCoroutine(deathAnimationCoroutine);
        }
        
        if (levelUpEffectCoroutine != null)
        {
            StopCoroutine(levelUpEffectCoroutine);
        }
        
        // Clean up video resources
        if (videoTexture != null)
        {
            videoTexture.Release();
            Destroy(videoTexture);
        }
        
        // マテリアルインスタンスのクリーンアップ
        if (standingImageMaterialInstance != null)
        {
            DestroyImmediate(standingImageMaterialInstance);
        }
        
        if (videoDisplayMaterialInstance != null)
        {
            DestroyImmediate(videoDisplayMaterialInstance);
        }
    }
}
