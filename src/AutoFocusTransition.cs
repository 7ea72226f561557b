/*
 * Makes a selectable UI element pass focus on by itself: when it is selected, or hovered if that
 * option is on, a coroutine waits a short delay, picks a target and moves the EventSystem
 * selection there, then checks at the end of the frame and retries once if the selection did not
 * stick. The target comes first from an assigned field, then from the current Navigate input
 * direction, then from the stored navigation links, and finally from the nearest interactable
 * Selectable. The Navigate input is read from a PlayerInput or from a locally built action. A
 * shared flag stops a second run from starting while one is pending, and both OnDisable and the
 * coroutine's finally block clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.InputSystem;

public class AutoFocusTransition : Selectable
{
    [Header("フォーカス移動設定")]
    [SerializeField] private Selectable nextFocusTarget;
    /// <summary>
    /// Read when each run's WaitForSeconds is created; it counts scaled time, so a pending run
    /// stalls while Time.timeScale is 0.
    /// </summary>
    [SerializeField] private float autoTransitionDelay = 0.1f;
    [SerializeField] private bool triggerOnPointerEnter = false;
    [SerializeField] private bool useCurrentInputDirection = true; // 現在の入力方向を使用

    [Header("デバッグ")]
    [SerializeField] private bool showDebugLog = true;

    /// <summary>
    /// Set from the first line of AutoTransitionFocus until its finally block or OnDisable;
    /// OnSelect, OnPointerEnter and HandleLegacyInput start no new run while it is true.
    /// </summary>
    private bool isAutoTransitioning = false;
    /// <summary>
    /// Stays null when no PlayerInput is found; OnDestroy relies on that to tell whether moveAction
    /// was built here and must be disposed.
    /// </summary>
    private PlayerInput playerInput;
    private InputAction moveAction;

    protected override void Start()
    {
        base.Start();
        
        // フレームワークから直接PlayerInputとアクションを取得
        playerInput = FindObjectOfType<PlayerInput>();
        if (playerInput != null)
        {
            // Uses the PlayerInput's own Navigate action, which belongs to its actions asset, so
            // this component neither enables nor disposes it.
            moveAction = playerInput.actions["Navigate"];
        }
        else
        {
            // フォールバック：手動でInputActionを作成
            var inputActionMap = new InputActionMap("UI");
            moveAction = inputActionMap.AddAction("Navigate", binding: "<Gamepad>/leftStick");
            // 矢印キーは1キーずつではVector2として読めないため、2Dベクトルのコンポジットにまとめる
            moveAction.AddCompositeBinding("2DVector")
                .With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/rightArrow")
                .With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/downArrow");
            // Enabling is needed for ReadValue in DetermineNextFocus to return the live stick or
            // arrow vector instead of zero.
            moveAction.Enable();
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        if (showDebugLog)
        {
            Debug.Log($"オブジェクト '{gameObject.name}' にフォーカスが移動しました（OnSelect）");
        }

        if (!isAutoTransitioning)
        {
            StartCoroutine(AutoTransitionFocus());
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (triggerOnPointerEnter)
        {
            if (showDebugLog)
            {
                Debug.Log($"オブジェクト '{gameObject.name}' にマウスオーバーしました");
            }
            
            Select();
            
            // If Select() has already led to OnSelect, the run started there set the flag before
            // its first yield, because StartCoroutine runs the body at once up to that point, so
            // no second run starts here.
            if (!isAutoTransitioning)
            {
                StartCoroutine(AutoTransitionFocus());
            }
        }
    }

    private IEnumerator AutoTransitionFocus()
    {
        isAutoTransitioning = true;

        // 例外や非アクティブ化で中断されても、次の選択で再び遷移できるようにフラグを戻す
        try
        {
            yield return new WaitForSeconds(autoTransitionDelay);

            Selectable targetSelectable = DetermineNextFocus();

            if (targetSelectable != null)
            {
                if (showDebugLog)
                {
                    Debug.Log($"自動的に '{targetSelectable.gameObject.name}' にフォーカスを移動します");
                    Debug.Log($"移動先の状態: アクティブ={targetSelectable.gameObject.activeInHierarchy}, インタラクト可能={targetSelectable.interactable}");
                }

                GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
                if (showDebugLog)
                {
                    Debug.Log($"移動前の選択オブジェクト: {(currentSelected != null ? currentSelected.name : "null")}");
                }

                // An inactive or non-interactable target is only logged, not selected, so the run
                // ends with focus left on this element.
                if (targetSelectable.gameObject.activeInHierarchy && targetSelectable.interactable)
                {
                    // If the target is itself an AutoFocusTransition, its OnSelect starts its own
                    // run, so focus can hop along a chain of these elements.
                    targetSelectable.Select();
                    EventSystem.current.SetSelectedGameObject(targetSelectable.gameObject);
                
                    // Waits until the end of the frame so that any other selection change made
                    // during this frame has taken place before the result is compared.
                    yield return new WaitForEndOfFrame();
                    GameObject afterSelected = EventSystem.current.currentSelectedGameObject;
                    if (showDebugLog)
                    {
                        Debug.Log($"移動後の選択オブジェクト: {(afterSelected != null ? afterSelected.name : "null")}");
                        Debug.Log($"フォーカス移動成功: {afterSelected == targetSelectable.gameObject}");
                    }
                
                    // Only one retry is made, after a fixed 0.1 seconds of scaled time; it calls
                    // the target's OnSelect with no event data and selects it again, and its
                    // outcome is not checked.
                    if (afterSelected != targetSelectable.gameObject)
                    {
                        if (showDebugLog)
                        {
                            Debug.LogWarning($"フォーカス移動が失敗しました。再試行します...");
                        }
                    
                        yield return new WaitForSeconds(0.1f);
                        targetSelectable.OnSelect(null);
                        EventSystem.current.SetSelectedGameObject(targetSelectable.gameObject);
                    }
                }
                else
                {
                    if (showDebugLog)
                    {
                        Debug.LogError($"移動先オブジェクト '{targetSelectable.gameObject.name}' が非アクティブまたは非インタラクト可能です");
                    }
                }
            }
            else
            {
                if (showDebugLog)
                {
                    Debug.LogWarning("次のフォーカス先が見つかりませんでした");
                }
            }
        }
        finally
        {
            isAutoTransitioning = false;
        }
    }

    /// <summary>
    /// Returns the first non-null candidate in a fixed order: the assigned nextFocusTarget, the
    /// navigation link matching the current input direction, the first set link in the order right,
    /// down, left, up, and, in Automatic mode only, the nearest interactable Selectable; it returns
    /// null when all of these fail.
    /// </summary>
    private Selectable DetermineNextFocus()
    {
        if (nextFocusTarget != null)
        {
            if (showDebugLog)
            {
                Debug.Log($"指定されたターゲット '{nextFocusTarget.gameObject.name}' を使用します");
            }
            return nextFocusTarget;
        }

        if (showDebugLog)
        {
            Debug.Log($"ナビゲーションモード: {navigation.mode}");
            if (navigation.mode == Navigation.Mode.Explicit)
            {
                Debug.Log($"明示的ナビゲーション - 上:{navigation.selectOnUp?.name ?? "null"}, 下:{navigation.selectOnDown?.name ?? "null"}, 左:{navigation.selectOnLeft?.name ?? "null"}, 右:{navigation.selectOnRight?.name ?? "null"}");
            }
        }

        // 新しいInput Systemで現在の入力方向を取得
        if (useCurrentInputDirection && moveAction != null)
        {
            Vector2 inputDirection = moveAction.ReadValue<Vector2>();
            
            if (showDebugLog)
            {
                Debug.Log($"入力方向: {inputDirection}");
            }

            Selectable targetSelectable = null;
            
            // Horizontal input is tested first and each axis must pass 0.5, so a diagonal (0.7,
            // 0.7) picks right, (0.3, -0.8) picks down, and a centred stick (0, 0) picks nothing
            // and falls through to the fixed order below.
            if (inputDirection.x > 0.5f)
            {
                targetSelectable = navigation.selectOnRight;
                if (showDebugLog) Debug.Log($"右方向選択: {targetSelectable?.name ?? "null"}");
            }
            else if (inputDirection.x < -0.5f)
            {
                targetSelectable = navigation.selectOnLeft;
                if (showDebugLog) Debug.Log($"左方向選択: {targetSelectable?.name ?? "null"}");
            }
            else if (inputDirection.y > 0.5f)
            {
                targetSelectable = navigation.selectOnUp;
                if (showDebugLog) Debug.Log($"上方向選択: {targetSelectable?.name ?? "null"}");
            }
            else if (inputDirection.y < -0.5f)
            {
                targetSelectable = navigation.selectOnDown;
                if (showDebugLog) Debug.Log($"下方向選択: {targetSelectable?.name ?? "null"}");
            }
            
            if (targetSelectable != null)
            {
                return targetSelectable;
            }
        }

        // Reached when no direction is held or the matching link is empty; the stored link fields
        // are read as they are, whatever the navigation mode.
        Selectable selectableTarget = navigation.selectOnRight ?? 
                                    navigation.selectOnDown ?? 
                                    navigation.selectOnLeft ?? 
                                    navigation.selectOnUp;

        if (showDebugLog)
        {
            Debug.Log($"フォールバック選択: {selectableTarget?.name ?? "null"}");
        }

        // The nearest search runs only when all four stored links are empty and the mode is
        // Automatic.
        if (selectableTarget == null && navigation.mode == Navigation.Mode.Automatic)
        {
            selectableTarget = FindNearestSelectable();
            if (showDebugLog)
            {
                Debug.Log($"自動検索結果: {selectableTarget?.name ?? "null"}");
            }
        }

        return selectableTarget;
    }

    /// <summary>
    /// Scans the active Selectables returned by FindObjectsOfType and returns the closest by
    /// world-space distance, skipping itself and any inactive or non-interactable one; the strict
    /// comparison keeps the first found on a tie, and null comes back when none qualify.
    /// </summary>
    private Selectable FindNearestSelectable()
    {
        Selectable[] allSelectables = FindObjectsOfType<Selectable>();
        Selectable nearest = null;
        float nearestDistance = float.MaxValue;

        foreach (Selectable selectable in allSelectables)
        {
            if (selectable != this && selectable.gameObject.activeInHierarchy && selectable.interactable)
            {
                float distance = Vector3.Distance(transform.position, selectable.transform.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = selectable;
                }
            }
        }

        return nearest;
    }

    private void Update()
    {
        // 新しいInput Systemフレームワークを使用している場合、
        // このセクションはフレームワークに任せて、レガシー入力は無効にする
        if (playerInput == null && moveAction == null)
        {
            // レガシー入力システム用のフォールバック
            HandleLegacyInput();
        }
    }

    private void HandleLegacyInput()
    {
        // Starts a run when an arrow key goes down while this element is the selected object and
        // no run is pending.
        if (EventSystem.current.currentSelectedGameObject == gameObject && !isAutoTransitioning)
        {
            // レガシーInput Systemを使用
            if (Input.GetKeyDown(KeyCode.RightArrow) || 
                Input.GetKeyDown(KeyCode.LeftArrow) || 
                Input.GetKeyDown(KeyCode.UpArrow) || 
                Input.GetKeyDown(KeyCode.DownArrow))
            {
                StartCoroutine(AutoTransitionFocus());
            }
        }
    }

    /// <summary>
    /// A target set here wins over every other way DetermineNextFocus picks one; passing null hands
    /// the choice back to input and navigation.
    /// </summary>
    public void SetNextFocusTarget(Selectable target)
    {
        nextFocusTarget = target;
    }

    /// <summary>
    /// Affects later runs only, since a pending run has already created its wait.
    /// </summary>
    public void SetAutoTransitionDelay(float delay)
    {
        autoTransitionDelay = delay;
    }

    [ContextMenu("ナビゲーション設定を確認")]
    public void DebugNavigationSettings()
    {
        Debug.Log($"=== ナビゲーション設定確認 ===");
        Debug.Log($"オブジェクト: {gameObject.name}");
        Debug.Log($"ナビゲーションモード: {navigation.mode}");
        Debug.Log($"上: {navigation.selectOnUp?.name ?? "null"}");
        Debug.Log($"下: {navigation.selectOnDown?.name ?? "null"}");
        Debug.Log($"左: {navigation.selectOnLeft?.name ?? "null"}");
        Debug.Log($"右: {navigation.selectOnRight?.name ?? "null"}");
        Debug.Log($"アクティブ: {gameObject.activeInHierarchy}");
        Debug.Log($"インタラクト可能: {interactable}");
        
        if (EventSystem.current == null)
        {
            Debug.LogError("EventSystemが見つかりません！");
            return;
        }
        
        Debug.Log($"現在選択中: {EventSystem.current.currentSelectedGameObject?.name ?? "null"}");
    }

    [ContextMenu("手動フォーカス移動テスト")]
    public void TestManualFocusTransition()
    {
        Debug.Log("手動フォーカス移動テストを開始...");
        // Starts a run without the pending-run guard used by OnSelect, so two runs can overlap and
        // the first to finish clears the flag.
        StartCoroutine(AutoTransitionFocus());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // 非アクティブ化で止まったコルーチンはfinallyを通らないため、ここでもフラグを戻す
        isAutoTransitioning = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // Disposes the action only when it was built in Start's fallback branch; a PlayerInput's
        // action belongs to its asset.
        if (moveAction != null && playerInput == null)
        {
            moveAction.Dispose();
        }
    }
}
