/*
 * Wires the character window's back button so that a button click, a back input action, a right
 * click, or a submit input while the button is selected all run one shared back routine. Awake
 * fills missing Button and window references from the same GameObject, and SetupReferences can
 * fill any that are still missing. Init must then be called to store the callback, hook the click
 * listener and rebuild the button's EventTrigger. The back routine clears the UI selection,
 * notifies the window, then runs the stored callback or, when none is stored, force-closes the
 * window. A flag blocks re-entry while a back action runs, and Cleanup undoes Init's listener and
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

namespace JalreTor.UI
{
    /// <summary>
    /// キャラクター情報ウィンドウの戻るボタンを管理するクラス
    /// </summary>
    public class CharactersWindowBackButton : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector, or when left empty, looked up on this GameObject in Awake or
        /// passed in through SetupReferences.
        /// </summary>
        [SerializeField] private Button backButton;
        [SerializeField] private CharactersWindowBehavior charactersWindow;

        /// <summary>
        /// Set by Init; when it is null, ExecuteBackButton falls back to calling ForceClose on the
        /// window.
        /// </summary>
        private UnityAction onBackButtonCallback;
        /// <summary>
        /// True only while ExecuteBackButton is running, so a nested call made during the window
        /// handler or the callback returns early instead of running the back action twice.
        /// </summary>
        private bool isProcessingBack = false;

        public bool IsProcessingBack => isProcessingBack;

        private void Awake()
        {
            // If no Button component exists here either, the field stays null, and Init will log
            // an error and skip the listener setup.
            if (backButton == null)
            {
                backButton = GetComponent<Button>();
            }
            
            if (charactersWindow == null)
            {
                charactersWindow = GetComponent<CharactersWindowBehavior>();
            }
        }

        /// <summary>
        /// 外部からボタン参照を設定するメソッド
        /// </summary>
        /// <param name="button">戻るボタン</param>
        /// <param name="window">キャラクターウィンドウ</param>
        public void SetupReferences(Button button, CharactersWindowBehavior window)
        {
            // Only fields that are still null are filled, so values from the Inspector or Awake
            // are never overwritten; null arguments change nothing.
            if (button != null && backButton == null)
            {
                backButton = button;
                Debug.Log("CharactersWindowBackButton: backButtonを手動設定");
            }
            
            if (window != null && charactersWindow == null)
            {
                charactersWindow = window;
                Debug.Log("CharactersWindowBackButton: charactersWindowを手動設定");
            }
        }

        /// <summary>
        /// 戻るボタンを初期化
        /// </summary>
        /// <param name="onBackButtonClicked">戻るボタンがクリックされた時のコールバック</param>
        public void Init(UnityAction onBackButtonClicked)
        {
            Debug.Log($"CharactersWindowBackButton: Init呼び出し (onBackButtonClicked is null: {onBackButtonClicked == null})");
            
            // Stored even when null, so passing null replaces any earlier callback and makes later
            // back actions use the ForceClose fallback.
            onBackButtonCallback = onBackButtonClicked;
            
            // コールバック設定の確認
            if (onBackButtonCallback == null)
            {
                Debug.LogError("CharactersWindowBackButton: Init - onBackButtonCallbackがnullです！");
            }
            else
            {
                Debug.Log("CharactersWindowBackButton: Init - onBackButtonCallbackが正常に設定されました");
            }
            
            // 参照の安全性チェック
            if (backButton == null)
            {
                Debug.LogError("CharactersWindowBackButton: Init - backButtonがnullです！");
                // Returning here leaves the button with no click listener, but the callback is
                // already stored, so the input and right-click paths still reach
                // ExecuteBackButton.
                return;
            }
            
            // Clearing the listeners first keeps repeated Init calls from stacking several
            // ExecuteBackButton listeners, which would otherwise run on a single click.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(ExecuteBackButton);
            
            Debug.Log("CharactersWindowBackButton: backButton.onClickにExecuteBackButtonを追加");
            
            // 戻るボタンのEventTriggerを設定
            SetupBackButtonEventTrigger();
        }

        /// <summary>
        /// 戻るボタンの実行処理
        /// </summary>
        private void ExecuteBackButton()
        {
            Debug.Log("CharactersWindowBackButton: ExecuteBackButton - 戻るボタン実行開始");
            
            // 重複処理防止
            if (isProcessingBack)
            {
                Debug.Log("CharactersWindowBackButton: 既に戻る処理中のためスキップ");
                return;
            }
            // The flag is set before any side effect, so the guard also covers the selection
            // clear, the window handler and the callback.
            isProcessingBack = true;
            
            // EventSystemの選択をクリア
            EventSystem.current.SetSelectedGameObject(null);
            Debug.Log("CharactersWindowBackButton: EventSystemの選択をクリア");
            
            // キャラクターウィンドウの専用処理を実行
            if (charactersWindow != null)
            {
                // The window's own back handling always runs before the external callback or the
                // fallback.
                charactersWindow.OnBackButtonPressed();
                Debug.Log("CharactersWindowBackButton: charactersWindow.OnBackButtonPressedを実行");
            }
            else
            {
                Debug.LogWarning("CharactersWindowBackButton: charactersWindowがnull");
            }
            
            // コールバックを実行
            if (onBackButtonCallback != null)
            {
                Debug.Log("CharactersWindowBackButton: onBackButtonCallbackを実行");
                // The flag is cleared only after the callback returns, so a back request raised
                // from inside the callback is skipped.
                onBackButtonCallback();
                
                // 重複処理防止フラグをリセット
                isProcessingBack = false;
                Debug.Log("CharactersWindowBackButton: 戻る処理フラグをリセット");
            }
            else
            {
                // 緊急フォールバック: コールバックがなくてもUIを閉じる
                Debug.LogError("CharactersWindowBackButton: onBackButtonCallbackがnull！緊急対応を実行");
                if (charactersWindow != null)
                {
                    Debug.Log("CharactersWindowBackButton: 緊急フォールバック - CharactersWindowを直接閉じます");
                    // Fallback path: with no callback stored, the window is closed directly so the
                    // back action still has a visible effect.
                    charactersWindow.ForceClose();
                }
                else
                {
                    Debug.LogError("CharactersWindowBackButton: charactersWindowもnull！何もできません");
                }
                
                // 重複処理防止フラグをリセット
                isProcessingBack = false;
            }
        }

        /// <summary>
        /// Backキー入力処理
        /// </summary>
        /// <param name="context">入力コンテキスト</param>
        public void OnBackInputPressed(InputAction.CallbackContext context)
        {
            Debug.Log("CharactersWindowBackButton: OnBackInputPressed - Backキーが押されました");
            // The context is not inspected, so every callback routed here triggers a back action,
            // whatever phase the input is in.
            ExecuteBackButton();
        }

        /// <summary>
        /// Submitキー入力処理
        /// </summary>
        /// <param name="context">入力コンテキスト</param>
        public void OnSubmitInputPressed(InputAction.CallbackContext context)
        {
            // 戻るボタンが選択されている場合のみ実行
            if (EventSystem.current.currentSelectedGameObject == backButton.gameObject)
            {
                // Submit acts only when the back button is the EventSystem's current selection; in
                // every other case this method does nothing.
                Debug.Log("CharactersWindowBackButton: OnSubmitInputPressed - 戻るボタンが選択中、実行します");
                ExecuteBackButton();
            }
        }

        /// <summary>
        /// マウス右クリック処理（CharactersWindowから戻る処理）
        /// </summary>
        public void OnRightClick()
        {
            Debug.Log("CharactersWindowBackButton: OnRightClick - 右クリックで戻る");
            ExecuteBackButton();
        }

        /// <summary>
        /// 戻るボタンにEventTriggerを設定（カーソル移動検知用）
        /// </summary>
        private void SetupBackButtonEventTrigger()
        {
            if (backButton == null) return;
            
            Debug.Log("CharactersWindowBackButton: 戻るボタンのEventTrigger設定開始");
            
            // 既存のEventTriggerを削除（重複防止）
            EventTrigger existingTrigger = backButton.GetComponent<EventTrigger>();
            if (existingTrigger != null)
            {
                // DestroyImmediate removes the old trigger at once, so the button never carries
                // two EventTriggers at the same moment, and entries from an earlier Init cannot
                // fire alongside the new ones.
                DestroyImmediate(existingTrigger);
                Debug.Log("CharactersWindowBackButton: 既存EventTriggerを削除");
            }
            
            // 新しいEventTriggerを追加
            EventTrigger trigger = backButton.gameObject.AddComponent<EventTrigger>();
            
            // PointerEnter（マウス・キーボード・コントローラーのカーソル移動検知）
            EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
            // PointerEnter reports mouse hover, and the Select entry below reports keyboard or
            // controller navigation. Both forward a label naming their source to the window's
            // focus handler.
            pointerEnter.eventID = EventTriggerType.PointerEnter;
            pointerEnter.callback.AddListener((eventData) =>
            {
                Debug.Log("CharactersWindowBackButton: 戻るボタン - PointerEnter検知");
                // The null-conditional call lets the trigger fire harmlessly when no window is
                // set.
                charactersWindow?.OnButtonFocused("戻るボタン（PointerEnter）");
            });
            trigger.triggers.Add(pointerEnter);
            
            // Select（コントローラー・キーボードの選択検知）
            EventTrigger.Entry buttonSelect = new EventTrigger.Entry();
            buttonSelect.eventID = EventTriggerType.Select;
            buttonSelect.callback.AddListener((eventData) =>
            {
                Debug.Log("CharactersWindowBackButton: 戻るボタン - Select検知");
                charactersWindow?.OnButtonFocused("戻るボタン（Select）");
            });
            trigger.triggers.Add(buttonSelect);
            
            Debug.Log("CharactersWindowBackButton: 戻るボタンのEventTrigger設定完了");
        }

        /// <summary>
        /// 外部から戻る処理をリセット
        /// </summary>
        public void ResetBackProcessing()
        {
            // Lets outside code clear the re-entry guard, so that a later back request is not
            // skipped while the flag is still set.
            isProcessingBack = false;
            Debug.Log("CharactersWindowBackButton: 戻る処理フラグをリセット");
        }

        /// <summary>
        /// リソースクリーンアップ
        /// </summary>
        public void Cleanup()
        {
            // Only the click listeners and callback are cleared; the EventTrigger added by Init
            // stays on the button until the next Init replaces it.
            backButton.onClick.RemoveAllListeners();
            onBackButtonCallback = null;
            isProcessingBack = false;
        }

        /// <summary>
        /// 戻るボタンの参照を取得
        /// </summary>
        /// <returns>戻るボタン</returns>
        public Button GetBackButton()
        {
            return backButton;
        }

        /// <summary>
        /// 戻るボタンにフォーカスがあるかチェック
        /// </summary>
        /// <returns>フォーカスがあるかどうか</returns>
        public bool IsBackButtonFocused()
        {
            // Compares against the EventSystem's current selection, so the result is false
            // whenever nothing or another object is selected.
            return EventSystem.current.currentSelectedGameObject == backButton.gameObject;
        }
    }
}
