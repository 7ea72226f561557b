/*
 * Makes a GameObject behave as a button that can be clicked with the mouse, focused and moved
 * between with the keyboard or a gamepad, activated to fire UnityEvents, flip a selected flag and
 * optionally load a scene. One static field holds the single focused instance for all buttons.
 * Each instance's Update reads the same input every frame. When nothing is focused, the first
 * instance returned by FindObjectsOfType receives focus. Mouse callbacks drive hover, press and
 * mouse-set focus, and every state change ends in UpdateVisualState, which swaps sprites in 2D
 * mode or material colors in 3D mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class ClickToExit : MonoBehaviour
{
    /// <summary>
    /// When true, HandleActivation loads targetSceneName after invoking onClickAction and applying
    /// the toggle; when false only those two steps run.
    /// </summary>
    [SerializeField] private bool exitToMainMenu = true; // メインメニューに戻るか / イベントを実行するか
    /// <summary>
    /// Passed to SceneManager.LoadScene; a failing load is caught and logged by ExitScene rather
    /// than thrown.
    /// </summary>
    [SerializeField] private string targetSceneName = "MainMenu"; // 戻るシーン名
    [Header("基本設定")]
    [SerializeField] private bool isFor2D = false; // 2Dスプライト用かどうか
    /// <summary>
    /// While on, every frame with an axis magnitude above 0.1 logs all sources, and each detected
    /// stick direction is logged as well.
    /// </summary>
    [SerializeField] private bool debugAnalogInput = false; // アナログスティックのデバッグ表示

    [Header("選択設定")]
    [SerializeField] private bool isToggleable = false; // 選択状態をトグルするかどうか
    /// <summary>
    /// Serialized starting value; SetSelected only changes it and fires events when the new value
    /// differs.
    /// </summary>
    [SerializeField] private bool isSelected = false; // 現在の選択状態

    [Header("キーボード設定")]
    [SerializeField] private KeyCode activationKey = KeyCode.Return; // フォーカス時に押すキー
    [SerializeField] private KeyCode alternativeKey = KeyCode.Space; // 代替キー
    [SerializeField] private KeyCode cancelKey = KeyCode.Escape; // フォーカスを解除するキー

    [Header("ジョイパッド設定")]
    [SerializeField] private KeyCode joystickConfirmButton = KeyCode.JoystickButton0; // 決定ボタン (Aボタン)
    [SerializeField] private KeyCode joystickCancelButton = KeyCode.JoystickButton1; // キャンセルボタン (Bボタン)
    /// <summary>
    /// A direction counts only on the frame the combined value crosses this, e.g. with 0.5 a
    /// previous 0.3 and a current 0.6 gives one press, and holding 0.6 next frame gives none.
    /// </summary>
    [SerializeField] private float analogStickThreshold = 0.5f; // アナログスティックの閾値
    /// <summary>
    /// Analog magnitudes at or below this are zeroed before being compared with the arrow-key axes,
    /// so small stick drift cannot beat a released key.
    /// </summary>
    [SerializeField] private float analogStickDeadZone = 0.2f; // アナログスティックのデッドゾーン

    [Header("2D用 - スプライト設定")]
    [SerializeField] private Sprite normalSprite; // 通常状態のスプライト
    [SerializeField] private Sprite hoverSprite; // ホバー状態のスプライト
    [SerializeField] private Sprite clickSprite; // クリック時のスプライト
    /// <summary>
    /// When null, the focused state falls back to hoverSprite.
    /// </summary>
    [SerializeField] private Sprite focusedSprite; // フォーカス時のスプライト
    [SerializeField] private Sprite selectedSprite; // 選択状態時のスプライト
    /// <summary>
    /// Used only while selected and hovered; otherwise the selected state shows selectedSprite.
    /// </summary>
    [SerializeField] private Sprite selectedHoverSprite; // 選択状態でのホバー時のスプライト

    [Header("3D用 - 色設定")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color hoverColor = new Color(0.9f, 0.9f, 0.9f, 1f);
    [SerializeField] private Color pressedColor = new Color(0.7f, 0.7f, 0.7f, 1f);
    [SerializeField] private Color focusedColor = new Color(0.8f, 0.8f, 1f, 1f);
    [SerializeField] private Color selectedColor = new Color(0.6f, 1f, 0.6f, 1f);

    [Header("サウンド設定")]
    [SerializeField] private AudioClip hoverSound; // ホバー時のサウンド
    [SerializeField] private AudioClip clickSound; // クリック時のサウンド
    [SerializeField] private AudioClip selectSound; // 選択時のサウンド
    [SerializeField] private AudioClip focusSound; // フォーカス時のサウンド

    [Header("カスタムアクション")]
    [SerializeField] private UnityEvent onClickAction; // クリック時のイベント
    [SerializeField] private UnityEvent onSelectAction; // 選択時のイベント
    [SerializeField] private UnityEvent onDeselectAction; // 選択解除時のイベント

    /// <summary>
    /// Set by OnMouseDown and cleared by OnMouseUp, OnMouseExit and OnDisable; a mouse activation
    /// needs it together with isHovering.
    /// </summary>
    private bool isMousePressed = false;
    private bool isHovering = false;
    /// <summary>
    /// -1 never equals Time.frameCount, so a new or disabled button has no ignored frame.
    /// </summary>
    private int focusSetFrame = -1; // フォーカスが設定されたフレーム（そのフレームのキー入力は無視する）
    /// <summary>
    /// OnMouseExit drops focus only when this is true; any key, arrow, gamepad button or stick
    /// press clears it on the focused button, so keyboard focus survives the pointer leaving.
    /// </summary>
    private bool focusSetByMouse = false; // フォーカスがマウスによって設定されたかどうか

    // 3D用のプロパティ
    private Renderer objectRenderer;
    /// <summary>
    /// Captured in Start and written back in OnDestroy.
    /// </summary>
    private Color originalColor;

    // 2D用のプロパティ
    private SpriteRenderer spriteRenderer;

    // 共通プロパティ
    private AudioSource audioSource;

    // フォーカス状態を管理する静的変数
    private static ClickToExit focusedButton = null;

    // アナログスティック用の前回値
    private float previousHorizontal = 0f;
    /// <summary>
    /// Each button keeps its own values and overwrites them at the end of its Update, so the
    /// crossing test compares against this button's last frame whatever order the buttons run in.
    /// </summary>
    private float previousVertical = 0f;

    /// <summary>
    /// Each instance clears the shared focus here, because the static field outlives scene loads
    /// and could still point to a button from an earlier scene.
    /// </summary>
    private void Start()
    {
        // 起動時に全オブジェクトのフォーカスをクリア
        ClearAllFocus();

        // 共通コンポーネント取得
        audioSource = GetComponent<AudioSource>();

        // The early returns for a missing renderer leave the renderer field null, which makes
        // UpdateVisualState a no-op for this button. A missing collider only warns, although
        // OnMouse callbacks cannot fire without one.
        if (isFor2D)
        {
            // 2D設定の初期化
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                Debug.LogWarning("ClickToExit (2D): SpriteRendererが見つかりません。");
                return;
            }

            // 初期スプライト設定
            if (normalSprite == null)
            {
                normalSprite = spriteRenderer.sprite;
            }

            // コライダーの確認
            if (GetComponent<Collider2D>() == null)
            {
                Debug.LogWarning("ClickToExit (2D): このオブジェクトにはCollider2Dが必要です。");
            }
        }
        else
        {
            // 3D設定の初期化
            objectRenderer = GetComponent<Renderer>();
            if (objectRenderer == null)
            {
                Debug.LogWarning("ClickToExit (3D): Rendererが見つかりません。");
                return;
            }

            // 初期色を保存
            if (objectRenderer.material != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so
                // later color changes do not spread to other objects sharing the asset.
                originalColor = objectRenderer.material.color;
            }

            // コライダーの確認
            if (GetComponent<Collider>() == null)
            {
                Debug.LogWarning("ClickToExit (3D): このオブジェクトにはColliderが必要です。");
            }
        }

        // 初期状態を適用
        UpdateVisualState();
    }

    /// <summary>
    /// Runs on every button each frame. It merges all directional sources into one value per axis,
    /// then either assigns initial focus when none exists or handles keys if this button holds
    /// focus.
    /// </summary>
    private void Update()
    {
        // 矢印キー入力をチェック
        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");

        // アナログスティック入力を強制的に取得
        float analogHorizontal = 0f;
        float analogVertical = 0f;

        // 複数のアナログスティック入力方法を試す
        try
        {
            analogHorizontal = Input.GetAxis("Horizontal");
        }
        catch { }

        try
        {
            analogVertical = Input.GetAxis("Vertical");
        }
        catch { }

        // 追加のジョイスティック/ゲームパッド入力を試す
        float leftStickX = 0f;
        float leftStickY = 0f;

        try
        {
            leftStickX = Input.GetAxis("Joy1 Axis 1");
        }
        catch { }

        try
        {
            leftStickY = -Input.GetAxis("Joy1 Axis 2");
        }
        catch { }

        // 汎用ジョイスティック入力を試す
        float joystickX = 0f;
        float joystickY = 0f;

        try
        {
            joystickX = Input.GetAxis("Joystick Axis 1");
        }
        catch { }

        try
        {
            joystickY = -Input.GetAxis("Joystick Axis 2");
        }
        catch { }

        // どの入力が有効かチェック
        if (Mathf.Abs(leftStickX) > Mathf.Abs(analogHorizontal)) analogHorizontal = leftStickX;
        if (Mathf.Abs(leftStickY) > Mathf.Abs(analogVertical)) analogVertical = leftStickY;
        if (Mathf.Abs(joystickX) > Mathf.Abs(analogHorizontal)) analogHorizontal = joystickX;
        if (Mathf.Abs(joystickY) > Mathf.Abs(analogVertical)) analogVertical = joystickY;

        // デバッグ情報
        if (debugAnalogInput)
        {
            if (Mathf.Abs(analogHorizontal) > 0.1f || Mathf.Abs(analogVertical) > 0.1f)
            {
                Debug.Log($"アナログスティック入力: H={analogHorizontal:F3}, V={analogVertical:F3} | " +
                         $"左スティック: X={leftStickX:F3}, Y={leftStickY:F3} | " +
                         $"ジェネリック: X={joystickX:F3}, Y={joystickY:F3}");
            }
        }

        // デッドゾーンを適用
        float cleanAnalogH = Mathf.Abs(analogHorizontal) > analogStickDeadZone ? analogHorizontal : 0f;
        float cleanAnalogV = Mathf.Abs(analogVertical) > analogStickDeadZone ? analogVertical : 0f;

        // アナログスティック入力と矢印キー入力を統合
        float combinedHorizontal = Mathf.Abs(horizontal) > Mathf.Abs(cleanAnalogH) ? horizontal : cleanAnalogH;
        float combinedVertical = Mathf.Abs(vertical) > Mathf.Abs(cleanAnalogV) ? vertical : cleanAnalogV;

        // アナログスティック閾値チェック
        bool stickRight = combinedHorizontal > analogStickThreshold && previousHorizontal <= analogStickThreshold;
        bool stickLeft = combinedHorizontal < -analogStickThreshold && previousHorizontal >= -analogStickThreshold;
        bool stickDown = combinedVertical < -analogStickThreshold && previousVertical >= -analogStickThreshold;
        bool stickUp = combinedVertical > analogStickThreshold && previousVertical <= analogStickThreshold;

        // All four flags compare against this button's previous values, so every button detects
        // the same crossing in the same frame.
        bool anyStickInput = stickRight || stickLeft || stickDown || stickUp;

        // デバッグログ
        if (debugAnalogInput && anyStickInput)
        {
            string direction = "";
            if (stickRight) direction += "右 ";
            if (stickLeft) direction += "左 ";
            if (stickUp) direction += "上 ";
            if (stickDown) direction += "下 ";

            Debug.Log($"アナログスティック方向検出: {direction}| Combined: H={combinedHorizontal:F3}, V={combinedVertical:F3}");
        }
        

        // フォーカス未設定時の処理
        if (focusedButton == null)
        {
            // 文字キー入力によるフォーカス設定
            if (Input.inputString.Length > 0)
            {
                ClickToExit[] allButtons = FindObjectsOfType<ClickToExit>();
                if (allButtons.Length > 0)
                {
                    allButtons[0].SetFocus(true, false);
                    allButtons[0].focusSetFrame = Time.frameCount;
                    Debug.Log("キー入力によりフォーカスが設定されました。");

                    // アナログスティック値を保存
                    previousHorizontal = combinedHorizontal;
                    previousVertical = combinedVertical;
                    return;
                }
            }

            // 矢印キーまたはアナログスティックによるフォーカス設定
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) ||
                Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) ||
                anyStickInput)
            {
                ClickToExit[] allButtons = FindObjectsOfType<ClickToExit>();
                if (allButtons.Length > 0)
                {
                    allButtons[0].SetFocus(true, false);
                    allButtons[0].focusSetFrame = Time.frameCount;
                    Debug.Log("矢印キー/十字キー/アナログスティックによりフォーカスが設定されました。");

                    // アナログスティック値を保存
                    previousHorizontal = combinedHorizontal;
                    previousVertical = combinedVertical;
                    return;
                }
            }

            // ジョイパッド決定ボタンによるフォーカス設定
            if (Input.GetKeyDown(joystickConfirmButton))
            {
                ClickToExit[] allButtons = FindObjectsOfType<ClickToExit>();
                if (allButtons.Length > 0)
                {
                    allButtons[0].SetFocus(true, false);
                    allButtons[0].focusSetFrame = Time.frameCount;
                    Debug.Log("ジョイパッド決定ボタンによりフォーカスが設定されました。");

                    // アナログスティック値を保存
                    previousHorizontal = combinedHorizontal;
                    previousVertical = combinedVertical;
                    return;
                }
            }
        }

        // キーボード/ジョイパッド入力でマウス操作フラグをクリア
        if (focusedButton != null &&
            (Input.inputString.Length > 0 ||
             Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) ||
             Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) ||
             Input.GetKeyDown(joystickConfirmButton) || Input.GetKeyDown(joystickCancelButton) ||
             anyStickInput))
        {
            focusedButton.focusSetByMouse = false;
        }

        // このボタンがフォーカスされている場合の処理
        if (IsFocused() && focusSetFrame != Time.frameCount)
        {
            // 実行キー
            if (Input.GetKeyDown(activationKey) ||
                Input.GetKeyDown(alternativeKey) ||
                Input.GetKeyDown(joystickConfirmButton))
            {
                HandleActivation();
            }


            // Only one move happens per frame, with Tab first, then arrows, then the stick.
            // Activation and cancel are separate ifs, so cancel in the same frame also clears the
            // focus a move just set.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                MoveFocusToNext(1);
            }
            
            // 右/下矢印キーでフォーカス移動
            else if (
              Input.GetKeyDown(KeyCode.RightArrow) ||
              Input.GetKeyDown(KeyCode.DownArrow)
             )
            {   
                MoveFocusToNext(1);
            }
            

            // 左/上矢印キーでフォーカス移動
            else if (
             Input.GetKeyDown(KeyCode.LeftArrow) ||
             Input.GetKeyDown(KeyCode.UpArrow)
            )
            {
                MoveFocusToNext(-1);
            }
        
            else if (
             stickRight || stickDown
            )
            {
                MoveFocusToNext(1);
            }
            
            else if (
             stickLeft || stickUp
            )
            {
                MoveFocusToNext(-1);
            }
              // キャンセルキー
            if (Input.GetKeyDown(cancelKey) || Input.GetKeyDown(joystickCancelButton))
            {
                ClearAllFocus();
                Debug.Log("キャンセルボタンによりフォーカスが解除されました。");
            }

        }

        // アナログスティック値を保存
        previousHorizontal = combinedHorizontal;
        previousVertical = combinedVertical;
    }

    // マウス入力の処理
    private void OnMouseDown()
    {
        isMousePressed = true;
        SetFocus(true, true); // マウスでフォーカス設定
        UpdateVisualState();
        PlaySound(clickSound);

        Debug.Log("マウスがオブジェクト上で押されました。");
    }

    /// <summary>
    /// Unity calls OnMouseUp on the collider that received OnMouseDown even if the pointer moved
    /// off, so isHovering decides between activating and cancelling.
    /// </summary>
    private void OnMouseUp()
    {
        // クリック完了時の処理
        if (isMousePressed && isHovering)
        {
            Debug.Log("オブジェクト上でマウスが離されました。");
            HandleActivation();
        }
        else if (isMousePressed)
        {
            Debug.Log("マウスがオブジェクトの外で離されました。アクションをキャンセルします。");
        }

        // マウス押下状態のリセット
        isMousePressed = false;
        UpdateVisualState();
    }

    /// <summary>
    /// Clearing isMousePressed here means dragging out and back in before releasing does not
    /// activate.
    /// </summary>
    private void OnMouseExit()
    {
        isHovering = false;
        isMousePressed = false;

        // マウスでフォーカスを設定した場合のみ、マウスが離れた時にフォーカスを解除
        if (IsFocused() && focusSetByMouse)
        {
            SetFocus(false, false);
            Debug.Log("マウスが離れたため、フォーカスが解除されました。");
        }

        UpdateVisualState();
        Debug.Log("マウスがオブジェクトから離れました。");
    }

    /// <summary>
    /// Entering takes focus from any other button, including keyboard focus; SetFocus redraws the
    /// button that loses it.
    /// </summary>
    private void OnMouseEnter()
    {
        isHovering = true;

        // マウスホバー時にフォーカス設定
        if (!IsFocused())
        {
            SetFocus(true, true);
        }

        UpdateVisualState();
        PlaySound(hoverSound);

        Debug.Log("マウスがオブジェクトに入りました。");
    }

    // アクション実行処理
    private void HandleActivation()
    {
        Debug.Log("ボタン '" + gameObject.name + "' が実行されました。");

        // カスタムアクション実行
        onClickAction?.Invoke();

        // 選択処理
        if (isToggleable)
        {
            SetSelected(!isSelected);
        }

        // シーン遷移
        if (exitToMainMenu)
        {
            ExitScene();
        }
    }

    // フォーカス関連の処理
    private bool IsFocused()
    {
        return focusedButton == this;
    }

    /// <summary>
    /// The static field is updated before the previous button redraws, so its IsFocused already
    /// returns false. The focus sound plays only when focus changes hands. Unfocusing does nothing
    /// unless this button holds focus, but it still redraws.
    /// </summary>
    private void SetFocus(bool focused, bool fromMouse = false)
    {
        if (focused)
        {
            // 他のボタンからフォーカスを解除（フォーカスを移してから再描画する）
            ClickToExit previousButton = focusedButton;

            if (focusedButton != this)
            {
                PlaySound(focusSound);
                Debug.Log("ボタン '" + gameObject.name + "' にフォーカスが設定されました。");
            }

            focusedButton = this;
            focusSetByMouse = fromMouse;

            if (previousButton != null && previousButton != this)
            {
                previousButton.UpdateVisualState();
            }
        }
        else
        {
            if (focusedButton == this)
            {
                focusedButton = null;
                focusSetByMouse = false;
            }
        }

        UpdateVisualState();
    }

    /// <summary>
    /// Nulls the static field first, then redraws the former holder so it renders unfocused.
    /// </summary>
    private void ClearAllFocus()
    {
        if (focusedButton != null)
        {
            ClickToExit previousButton = focusedButton;
            focusedButton = null;

            if (previousButton != null)
            {
                previousButton.UpdateVisualState();
            }
        }
    }

    // フォーカス移動処理
    private void MoveFocusToNext(int direction = 1)
    {
        ClickToExit[] allButtons = FindObjectsOfType<ClickToExit>();
        if (allButtons.Length <= 1) return;

        int currentIndex = -1;
        for (int i = 0; i < allButtons.Length; i++)
        {
            if (allButtons[i] == this)
            {
                currentIndex = i;
                break;
            }
        }

        if (currentIndex >= 0)
        {
            int nextIndex;
            if (direction > 0)
            {
                nextIndex = (currentIndex + 1) % allButtons.Length;
            }
            else
            {
                nextIndex = (currentIndex - 1 + allButtons.Length) % allButtons.Length;
            }

            SetFocus(false, false);
            allButtons[nextIndex].SetFocus(true, false); // キーボードでフォーカス設定
            // Marks the new holder so its own Update, if it runs later this frame, ignores the key
            // that moved focus.
            allButtons[nextIndex].focusSetFrame = Time.frameCount;

            Debug.Log("フォーカスが " + (direction > 0 ? "次" : "前") + " のボタン '" + allButtons[nextIndex].gameObject.name + "' に移動しました。");
        }
    }

    // 視覚的状態の更新
    private void UpdateVisualState()
    {
        if (isFor2D && spriteRenderer != null)
        {
            UpdateSpriteState();
        }
        else if (!isFor2D && objectRenderer != null && objectRenderer.material != null)
        {
            UpdateColorState();
        }
    }

    /// <summary>
    /// A null chosen sprite leaves the current sprite in place, e.g. selected with no
    /// selectedSprite keeps whatever was shown before.
    /// </summary>
    private void UpdateSpriteState()
    {
        Sprite targetSprite = normalSprite;

        // 状態に応じてスプライトを選択
        if (isMousePressed && isHovering)
        {
            targetSprite = clickSprite;
        }
        else if (isSelected)
        {
            // 選択状態の場合、ホバー中は専用スプライト、それ以外は選択状態スプライト
            if (isHovering && selectedHoverSprite != null)
            {
                targetSprite = selectedHoverSprite;
            }
            else
            {
                targetSprite = selectedSprite;
            }
        }
        else if (IsFocused())
        {
            targetSprite = focusedSprite != null ? focusedSprite : hoverSprite;
        }
        else if (isHovering)
        {
            targetSprite = hoverSprite;
        }

        // スプライトを適用
        if (targetSprite != null)
        {
            spriteRenderer.sprite = targetSprite;
        }
    }

    /// <summary>
    /// The same precedence as the sprite path applies, but the selected state has no separate hover
    /// color.
    /// </summary>
    private void UpdateColorState()
    {
        Color targetColor = normalColor;

        // 状態に応じて色を選択
        if (isMousePressed && isHovering)
        {
            targetColor = pressedColor;
        }
        else if (isSelected)
        {
            targetColor = selectedColor;
        }
        else if (IsFocused())
        {
            targetColor = focusedColor;
        }
        else if (isHovering)
        {
            targetColor = hoverColor;
        }

        // 3Dオブジェクトの色を変更
        try
        {
            objectRenderer.material.color = targetColor;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"色の変更に失敗しました: {e.Message}");
        }
    }

    /// <summary>
    /// PlayOneShot lets clips overlap; a missing AudioSource or clip silently skips.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }

    // 公開メソッド
    public void SetSelected(bool selected)
    {
        if (isSelected != selected)
        {
            isSelected = selected;

            if (isSelected)
            {
                PlaySound(selectSound);
                onSelectAction?.Invoke();
            }
            else
            {
                onDeselectAction?.Invoke();
            }

            UpdateVisualState();
        }
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public void ToggleSelected()
    {
        SetSelected(!isSelected);
    }

    private void ExitScene()
    {
        try
        {
            SceneManager.LoadScene(targetSceneName);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"シーンの読み込みに失敗しました: {e.Message}");
        }
    }

    // イベント登録用の便利メソッド
    public void AddClickListener(UnityAction action)
    {
        onClickAction.AddListener(action);
    }

    public void AddSelectListener(UnityAction action)
    {
        onSelectAction.AddListener(action);
    }

    public void AddDeselectListener(UnityAction action)
    {
        onDeselectAction.AddListener(action);
    }

    // クリーンアップ
    private void OnDestroy()
    {
        // フォーカスがこのオブジェクトだった場合はクリア
        if (focusedButton == this)
        {
            focusedButton = null;
        }

        // 色を元に戻す（3Dの場合のみ）
        if (!isFor2D && objectRenderer != null && objectRenderer.material != null)
        {
            try
            {
                objectRenderer.material.color = originalColor;
            }
            catch (System.Exception) { }
        }
    }

    /// <summary>
    /// Resets per-button input flags so a re-enabled button starts unpressed, unhovered and with no
    /// ignored frame.
    /// </summary>
    private void OnDisable()
    {
        if (focusedButton == this)
        {
            focusedButton = null;
        }

        // 状態をリセット
        isMousePressed = false;
        isHovering = false;
        focusSetFrame = -1;
        focusSetByMouse = false;
    }
}
