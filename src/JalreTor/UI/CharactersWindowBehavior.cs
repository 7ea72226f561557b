/*
 * Drives a character-select window. Init builds one item per available database entry under
 * itemsParent and fills two dictionaries between character ID (database index) and list position,
 * since skipped entries make the two differ. Open refreshes the shared CharactersSave reached
 * through LobbyWindowBehavior, applies the detail toggle, rebuilds explicit three-column
 * navigation and subscribes to input; one frame later it puts the cursor on the saved character.
 * Update keeps the EventSystem selection from staying empty, routes right-click to the back button
 * and pins focus to the popup buttons while the popup shows. Deferred work goes through
 * EasingManager.DoNextFrame, and each deferred step first checks that the component still exists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalreTor.Easing;
using JalreTor.Extensions;
using UnityEngine.InputSystem;
using JalreTor.Input;
using JalreTor.Save;
using JalreTor.Audio;
using JalreTor.Abilities;
using UnityEngine.EventSystems;

namespace JalreTor.UI
{
    /// <summary>
    /// Awake stores each window as the static Instance, so static helpers such as
    /// GetSelectedCharacterNumber and ManualResetAfterDeleteSave act on the most recently awakened
    /// window, and OnDestroy clears it only while it still points here.
    /// </summary>
    public class CharactersWindowBehavior : MonoBehaviour
    {
        [SerializeField]
        private CharactersDatabase database;
        [SerializeField]
        private AbilitiesDatabase abilitiesDatabase;
        /// <summary>
        /// Starts true, so the first Open shows the frame and event buttons rather than the detail
        /// panel; ToggleDetailDisplay flips it and Close sets it back to true, so the detail view
        /// never survives a close.
        /// </summary>
        private bool isDetailHidden = true;

        [Space]
        [SerializeField] private GameObject itemPrefab;
        [SerializeField]
        private RectTransform itemsParent;

        [Space]
        [SerializeField]
        private ScrollRect scrollView;
        [SerializeField]
        private Button detailButton;          // 詳細ボタン
        [SerializeField]
        private Button backButton;            // 戻るボタン
        [SerializeField]
        private Button characterEvent1Button; // キャラクターイベント1ボタン
        [SerializeField]
        private Button characterEvent2Button; // キャラクターイベント2ボタン
        [SerializeField]
        private Button characterEvent3Button; // キャラクターイベント3ボタン
        [SerializeField]
        private Button characterEvent4Button; // キャラクターイベント4ボタン
        [SerializeField]
        private Button characterEvent5Button; // キャラクターイベント5ボタン
        [SerializeField]
        private Button characterEvent6Button; // キャラクターイベント6ボタン
        [SerializeField]
        private Button characterEvent7Button; // キャラクターイベント7ボタン

        [Space]
        [Header("Character Text Objects")]
        [SerializeField]
        private GameObject characterEventButton; // キャラクターイベントボタン群
        [SerializeField]
        private GameObject characterText;     // キャラクターテキスト

        [Header("Character Display Elements")]
        [SerializeField]
        private TMP_Text lines;         // キャラクターのセリフ
        [SerializeField]
        private GameObject detailImage;      // 詳細画像
        [SerializeField]
        private TMP_Text introduction;  // キャラクターの紹介文
        [SerializeField]
        private Image characterImage;   // キャラクター画像
        [SerializeField]
        private Image characterImageName; // キャラクター名画像
        /// <summary>
        /// Filled only when GameState.Trial is true; otherwise both trial text fields are set to
        /// empty strings by UpdateCharacterDisplay and OnCharacterFocused.
        /// </summary>
        [SerializeField]
        private TMP_Text characterTrialText; // トライアルテキスト
        [SerializeField]
        private TMP_Text characterTrialText2; // トライアルテキスト（タグ除去版）

        [Header("Detail Toggle Elements")]
        [SerializeField]
        private GameObject frameObject;      // frame表示/非表示用オブジェクト
        [SerializeField]
        private TMP_Text detailButtonText;   // 詳細ボタンのテキスト（"詳細を開く"/"詳細を閉じる"）

        [Header("Back Button Component")]
        [SerializeField]
        private CharactersWindowBackButton backButtonComponent;

        [Space]
        [Header("Popup")]
        [SerializeField]
        public Image characterBackgroundImage;
        [SerializeField]
        public RectTransform characterPopupRect;
        [SerializeField]
        public Button confirmButton;
        [SerializeField]
        private Button cancelButton;

        /// <summary>
        /// List position here is the item index used by grid navigation and the cursor; it equals
        /// the character ID only until the first unavailable database entry is skipped.
        /// </summary>
        private List<CharacterItemBehavior> items = new List<CharacterItemBehavior>();
        /// <summary>
        /// Item index of the confirmed character, kept in step with
        /// CharactersSave.SelectedCharacterId by InitializeFromSaveData and
        /// OnSelectedCharacterChangedInSave; -1 means nothing is confirmed.
        /// </summary>
        private int currentSelectedIndex = -1;
        /// <summary>
        /// Item index under the cursor, set wherever this class calls Select on an item and in
        /// OnItemNavigated; -1 when no item is focused, for example when the back button holds
        /// focus after Open with an empty list.
        /// </summary>
        private int currentCursorIndex = -1;

        // キャラクターIDからアイテムインデックスへのマッピング
        private Dictionary<int, int> characterIdToItemIndex = new Dictionary<int, int>();
        /// <summary>
        /// Inverse of characterIdToItemIndex. Example: database entries 0 to 3 with entry 1
        /// unavailable give ID to index {0:0, 2:1, 3:2} and index to ID {0:0, 1:2, 2:3}.
        /// </summary>
        private Dictionary<int, int> itemIndexToCharacterId = new Dictionary<int, int>();

        // マウスクリック頻発ケース防止用の変数
        private bool isMouseClickJustOccurred = false;
        /// <summary>
        /// Unscaled time of the last left click. Update skips the empty-selection recovery until
        /// mouseClickCooldown (0.2 s) has passed since then, so a click that leaves nothing
        /// selected is not followed at once by an automatic reselect.
        /// </summary>
        private float mouseClickTime = 0;
        private const float mouseClickCooldown = 0.2f;

        // 戻るボタン処理中フラグ
        private bool isBackButtonPressed = false;

        // シングルトンインスタンス
        public static CharactersWindowBehavior Instance { get; private set; }

        // 入力ブロック状態の静的プロパティ
        private static bool isBlockingInput = false;
        public static bool IsBlockingInput
        {
            get { return isBlockingInput; }
            private set { isBlockingInput = value; }
        }
        private Vector2 characterPopupDefaultAnchoredPos;
        /// <summary>
        /// Captured in Awake and written back after the confirm fade, so the image regains its
        /// alpha once it is hidden.
        /// </summary>
        private Color characterBackgroundDefaultColor;
        // 他クラスから読み取り専用で参照できるプロパティ
        public bool IsDetailHidden => isDetailHidden;
        /// <summary>
        /// One-based item position, not a character ID, and 0 when nothing is confirmed. Example:
        /// currentSelectedIndex 2 gives 3; it equals ID + 1 only while no earlier entry was
        /// skipped.
        /// </summary>
        public int SelectedCharacterNumber
        {
            get
            {
                if (currentSelectedIndex < 0)
                {
                    return 0;
                }
                return currentSelectedIndex + 1;
            }
        }
        public int SelectedCharacterIndex => currentSelectedIndex;
        /// <summary>
        /// Returns null for -1 and for any index outside the current list.
        /// </summary>
        public CharacterItemBehavior SelectedCharacterItem
        {
            get
            {
                if (currentSelectedIndex < 0 || currentSelectedIndex >= items.Count)
                {
                    return null;
                }
                return items[currentSelectedIndex];
            }
        }
        /// <summary>
        /// Same one-based scheme as SelectedCharacterNumber, applied to the cursor:
        /// currentCursorIndex 0 gives 1 and -1 gives 0.
        /// </summary>
        public int CursorCharacterNumber
        {
            get
            {
                if (currentCursorIndex < 0)
                {
                    return 0;
                }
                return currentCursorIndex + 1;
            }
        }
        public int CursorCharacterIndex => currentCursorIndex;

        /// <summary>
        /// Runs once before Init, so the popup listeners added here are not doubled by repeated
        /// Init or Open calls; confirmButton and cancelButton must be assigned, since they are used
        /// without checks.
        /// </summary>
        private void Awake()
        {
            Instance = this;

            // popup系ボタン
            confirmButton.onClick.AddListener(ConfirmButtonClicked);
            cancelButton.onClick.AddListener(CancelButtonClicked);


            if (characterPopupRect != null)
            {
                characterPopupDefaultAnchoredPos = characterPopupRect.anchoredPosition;
            }
            if (characterBackgroundImage != null)
            {
                characterBackgroundDefaultColor = characterBackgroundImage.color;
            }

            // Backボタンコンポーネントを初期化
            if (backButtonComponent == null)
            {
                // Search order: this GameObject, then backButton's GameObject, then a new
                // component added to this GameObject; the last two steps run only when backButton
                // exists, since the component is useless without it.
                backButtonComponent = GetComponent<CharactersWindowBackButton>();
                if (backButtonComponent == null)
                {
                    // GameObjectに直接追加されている場合は、backButton から取得
                    if (backButton != null)
                    {
                        Debug.Log("CharactersWindowBehavior: backButtonのGameObjectから探索");
                        backButtonComponent = backButton.GetComponent<CharactersWindowBackButton>();
                        if (backButtonComponent == null)
                        {
                            backButtonComponent = gameObject.AddComponent<CharactersWindowBackButton>();
                        }
                    }
                    else
                    {
                        Debug.LogError("CharactersWindowBehavior: backButtonがnullのため、CharactersWindowBackButtonを追加できません");
                    }
                }
            }
            // Linking needs both objects; if either is missing the component is left unlinked and
            // only errors are logged, though Update and the back handlers still call into a
            // non-null component.
            if (backButtonComponent != null && backButton != null)
            {
                backButtonComponent.SetupReferences(backButton, this);
            }
            else
            {
                if (backButtonComponent == null)
                    Debug.LogError("CharactersWindowBehavior: BackButtonComponentの設定に失敗（backButtonComponentがnull）");
                if (backButton == null)
                    Debug.LogError("CharactersWindowBehavior: BackButtonComponentの設定に失敗（backButtonがnull）");
            }
        }

        /// <summary>
        /// Checks run in a fixed order each frame: back in progress, window inactive, popup open,
        /// right-click back, click cooldown, back button focused, and finally recovery of an empty
        /// EventSystem selection.
        /// </summary>
        private void Update()
        {
            // While a back action is running nothing below may reselect an item, which would pull
            // focus during the close; isBackButtonPressed stays set until Open clears it one frame
            // after the next opening.
            if (isBackButtonPressed || (backButtonComponent != null && backButtonComponent.IsProcessingBack))
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                return;
            }


            // With the popup up, selection is held on its buttons and right-click, the click
            // cooldown and selection recovery are all skipped for this frame.
            if (IsPopupOpen())
            {
                EnforcePopupSelection();
                return; // ポップアップ表示中は他の選択リセット／ナビゲーションを止める
            }

            if (Mouse.current != null && Mouse.current.rightButton.wasPressedThisFrame)
            {
                Debug.Log("CharactersWindowBehavior: 右クリックで戻る");
                // Set before handing off, so from this frame on Update stops at its first check
                // until Open resets the flag.
                isBackButtonPressed = true;
                if (backButtonComponent != null)
                {
                    backButtonComponent.OnRightClick();
                }
                else
                {
                    backButton.onClick?.Invoke();
                }
                return;
            }

            if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            {
                // Starts the cooldown; each new left click restarts it from the current unscaled
                // time.
                isMouseClickJustOccurred = true;
                mouseClickTime = Time.unscaledTime;
                Debug.Log("マウスクリック検知: 自動選択を一時無効化");
            }

            // Example: a click at t = 10.00 keeps the flag at t = 10.15 (0.15 < 0.2) and clears it
            // at t = 10.21, after which recovery may run again. Unscaled time keeps the cooldown
            // running while the game's time scale is zero.
            if (isMouseClickJustOccurred && Time.unscaledTime - mouseClickTime >= mouseClickCooldown)
            {
                isMouseClickJustOccurred = false;
                Debug.Log("マウスクリック期間終了: 自動選択を再有効化");
            }

            // backButtonがフォーカスされている場合は処理をスキップ
            if (backButtonComponent != null && backButtonComponent.IsBackButtonFocused())
            {
                return;
            }

            // Recovery only runs when the EventSystem has nothing selected, no recent left click
            // is pending and no back action is running.
            if (EventSystem.current.currentSelectedGameObject == null && !isMouseClickJustOccurred && !isBackButtonPressed)
            {
                // ポップアップ表示中は、ポップアップのボタンに選択状態を戻す
                if (characterPopupRect != null && characterPopupRect.gameObject.activeInHierarchy)
                {
                    if (cancelButton != null && cancelButton.gameObject.activeInHierarchy && cancelButton.interactable)

                    {
                        EventSystem.current.SetSelectedGameObject(cancelButton.gameObject);
                        Debug.Log("CharactersWindowBehavior: ポップアップ表示中に選択が外れたため cancelButton を選択しました");
                    }
                    return; // ポップアップ表示中は他の選択状態をリセットしない
                }


                // キャラクターテキスト表示中はdetailButtonへ遷移
                if (characterText != null && characterText.activeInHierarchy)
                {
                    // 入力中のみdetailButtonを選択状態に遷移
                    bool shouldSelectDetailButton = false;

                    // While the detail text is shown, recovery moves focus to detailButton only on
                    // a frame where a keyboard key was pressed; on other frames the selection is
                    // left empty.
                    if (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame)
                    {
                        // マウスボタンは除外（マウスクリック時は遷移しない）
                        if (Mouse.current != null)
                        {
                            // A mouse button pressed in the same frame as a key cancels the move,
                            // so mouse use never pulls focus onto detailButton.
                            bool isMouseClick = Mouse.current.leftButton.wasPressedThisFrame ||
                                             Mouse.current.rightButton.wasPressedThisFrame ||
                                             Mouse.current.middleButton.wasPressedThisFrame;
                            if (isMouseClick)
                            {
                                return; // マウスクリック時は遷移しない
                            }
                        }
                        shouldSelectDetailButton = true;
                    }

                    if (shouldSelectDetailButton)
                    {
                        Debug.Log("CharactersWindowBehavior: キー入力検出、detailButtonを選択状態にします");
                        if (detailButton != null && detailButton.gameObject.activeInHierarchy && detailButton.interactable)
                        {
                            EventSystem.current.SetSelectedGameObject(detailButton.gameObject);
                            Debug.Log("CharactersWindowBehavior: detailButtonを選択状態にしました");
                        }
                        else
                        {
                            Debug.LogWarning("CharactersWindowBehavior: detailButtonが選択できない状態です");
                        }
                    }
                    return; // テキスト表示中は他の選択状態をリセットしない
                }
                else
                {
                    // テキスト表示中でない場合: charactersSave.SelectedCharacterIdを使う
                    CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
                    // The saved character ID is translated to an item index; an ID with no item,
                    // or a mapped index that is out of range or points at a destroyed item, falls
                    // back to the first item.
                    if (charactersSave != null && items.Count > 0)
                    {
                        int targetCharacterId = charactersSave.SelectedCharacterId;

                        // キャラクターIDからアイテムインデックスを取得
                        if (characterIdToItemIndex.ContainsKey(targetCharacterId))
                        {
                            int targetItemIndex = characterIdToItemIndex[targetCharacterId];

                            if (targetItemIndex >= 0 && targetItemIndex < items.Count && items[targetItemIndex] != null)
                            {
                                items[targetItemIndex].Select();
                                currentCursorIndex = targetItemIndex;
                                Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {targetCharacterId}, ItemIndex: {targetItemIndex})のボタンを選択状態にしました");
                            }
                            else
                            {
                                // フォールバック: 最初のキャラクターボタン
                                if (items[0] != null)
                                {
                                    items[0].Select();
                                    currentCursorIndex = 0;
                                    Debug.Log("CharactersWindowBehavior: 選択中キャラクターのアイテムが無効のため、最初のCharacter Itemを選択状態にしました");
                                }
                            }
                        }
                        else
                        {
                            // フォールバック: 最初のキャラクターボタン
                            if (items[0] != null)
                            {
                                items[0].Select();
                                currentCursorIndex = 0;
                                Debug.Log($"CharactersWindowBehavior: 選択中キャラクター(ID: {targetCharacterId})のマッピングが見つからないため、最初のCharacter Itemを選択状態にしました");
                            }
                        }
                    }
                    else
                    {
                        // フォールバック: 従来のロジック
                        if (items.Count > 0 && items[0] != null)
                        {
                            items[0].Select();
                            currentCursorIndex = 0;
                            Debug.Log("CharactersWindowBehavior: 最初のCharacter Itemを選択状態にしました");
                        }
                        else if (backButton != null && backButton.gameObject.activeInHierarchy && backButton.interactable)
                        {
                            EventSystem.current.SetSelectedGameObject(backButton.gameObject);
                            Debug.Log("CharactersWindowBehavior: backButtonを選択状態にしました");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from every external event this class subscribes to in Init, Open and
        /// OnSaveFileDeleted, so a destroyed window leaves no handlers on long-lived objects;
        /// removing a delegate that was never added does nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (GameController.InputManager != null)
            {
                GameController.InputManager.InputAsset.UI.Back.performed -= OnBackInputClicked;
                GameController.InputManager.InputAsset.UI.Submit.performed -= OnSubmitInputClicked;
                GameController.InputManager.onInputChanged -= OnInputChanged;
            }

            SaveManager.OnSaveFileDeleted -= OnSaveFileDeleted;

            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSave != null)
            {
                charactersSave.onSelectedCharacterChanged -= OnSelectedCharacterChangedInSave;
            }

            // Only clears Instance if it still points here, so a newer window's registration is
            // kept.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Must run before Open: it subscribes to the save, rebuilds the items and both mappings,
        /// syncs currentSelectedIndex and wires navigation and focus triggers, all of which Open
        /// and the input handlers rely on.
        /// </summary>
        public void Init(UnityAction onBackButtonClicked)
        {
            Debug.Log($"CharactersWindowBehavior: Init開始 (onBackButtonClicked is null: {onBackButtonClicked == null})");

            // セーブファイル削除時の対応
            SaveManager.OnSaveFileDeleted += OnSaveFileDeleted;

            // LobbyWindowBehaviorのcharactersSaveを取得してイベント購読
            LobbyWindowBehavior.ForceRefreshCharactersSave();
            // ForceRefreshCharactersSave runs first so the subscription below attaches to the
            // current save object; the returned save must be non-null, as it is used directly.
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            charactersSave.onSelectedCharacterChanged += OnSelectedCharacterChangedInSave;

            // BackButtonComponentに処理を委譲
            if (backButtonComponent != null)
            {
                backButtonComponent.Init(onBackButtonClicked);
            }
            else
            {
                // Removing all listeners before adding keeps repeated Init calls from stacking
                // callbacks on the button.
                backButton.onClick.RemoveAllListeners();
                backButton.onClick.AddListener(onBackButtonClicked);
                Debug.LogWarning("CharactersWindowBehavior: backButtonComponentがnullのため、暫定的にbackButtonへ直接バインド");
            }

            // detailButtonのイベントリスナーを追加
            if (detailButton != null)
            {
                // Same replacement for detailButton, so one click toggles the detail view exactly
                // once.
                detailButton.onClick.RemoveAllListeners();
                detailButton.onClick.AddListener(ToggleDetailDisplay);
            }
            // 既存のアイテムをクリア（安全のため）
            characterIdToItemIndex.Clear();
            itemIndexToCharacterId.Clear();
            foreach (var existingItem in items)
            {
                if (existingItem != null)
                {
                    // Clear runs on each old item before Destroy; Unity finishes destruction later
                    // in the frame, but the list itself is emptied immediately below.
                    existingItem.Clear();
                    Destroy(existingItem.gameObject);
                }
            }
            items.Clear();

            // キャラクターアイテムを生成（available=falseの項目はスキップ）
            int itemIndex = 0;
            // The loop variable i is the database index and serves as the character ID; itemIndex
            // counts only created items, so the two diverge after the first skipped entry.
            for (int i = 0; i < database.CharactersCount; i++)
            {
                var characterData = database.GetCharacterData(i);

                // available情報を確認してスキップ
                if (characterData == null || !characterData.IsAvailable)
                {
                    Debug.Log($"CharactersWindowBehavior: キャラクターID {i} はisAvailable=falseのためスキップ");
                    continue;
                }

                var characterItemGO = Instantiate(itemPrefab, itemsParent);
                var characterItem = characterItemGO.GetComponent<CharacterItemBehavior>();

                characterItem.transform.ResetLocal();

                // The item receives its character ID, not its list position, while the mappings
                // below record which list position it got.
                characterItem.Init(i, characterData, abilitiesDatabase);
                // Cursor movement reported by the item lands in OnItemNavigated, which records
                // currentCursorIndex and scrolls the view.
                characterItem.onNavigationSelected += OnItemNavigated;
                items.Add(characterItem);

                // キャラクターIDとアイテムインデックスのマッピングを作成
                characterIdToItemIndex[i] = itemIndex;
                itemIndexToCharacterId[itemIndex] = i;

                Debug.Log($"CharactersWindowBehavior: キャラクターID {i} (Name: {characterData.Name}) をアイテムインデックス {itemIndex} にマッピング");
                itemIndex++;
            }

            Debug.Log($"CharactersWindowBehavior: 利用可能なキャラクター数: {items.Count}");
            Debug.Log($"CharactersWindowBehavior: キャラクターIDマッピング数: {characterIdToItemIndex.Count}");

            foreach (var mapping in characterIdToItemIndex)
            {
                Debug.Log($"  - CharID {mapping.Key} -> ItemIndex {mapping.Value}");
            }

            // SelectedIndexも更新
            InitializeFromSaveData();
            ResetNavigation();

            // イベント関連ボタンにEventTriggerを追加
            SetupButtonEventTriggers();

            Debug.Log("CharactersWindowBehavior: Init完了");
        }

        /// <summary>
        /// Raises the flag that halts Update, then returns the lobby and event info to the
        /// confirmed character; closing the window is left to the caller.
        /// </summary>
        public void OnBackButtonPressed()
        {
            Debug.Log("CharactersWindowBehavior: OnBackButtonPressed - 戻るボタンが押されました");

            isBackButtonPressed = true;

            ClearFocusAndReturnToSelected();

        }

        // 強制的に閉じるメソッド
        public void ForceClose()
        {
            Debug.Log("CharactersWindowBehavior: ForceClose - 強制的に閉じます");
            Close();
        }

        // ボタンがフォーカスされたときの処理（他のボタン専用）
        public void OnButtonFocused(string buttonName = "")
        {
            Debug.Log("CharactersWindowBehavior: " + buttonName + "フォーカス検知 - 選択中のキャラクター情報を表示");

            // 他のボタンがフォーカスされたら、フォーカス情報をクリアして選択中のキャラクター情報を表示
            ClearFocusAndShowSelectedCharacter();
        }

        /// <summary>
        /// イベント関連ボタンにEventTriggerを追加する
        /// </summary>
        private void SetupButtonEventTriggers()
        {
            // detailButtonにEventTriggerを追加
            if (detailButton != null)
            {
                SetupButtonEventTrigger(detailButton.gameObject, "詳細ボタン");
            }

            // character_event1からcharacter_event7ボタンにEventTriggerを追加
            if (characterEvent1Button != null)
            {
                SetupButtonEventTrigger(characterEvent1Button.gameObject, "キャラクターイベント1");
            }
            if (characterEvent2Button != null)
            {
                SetupButtonEventTrigger(characterEvent2Button.gameObject, "キャラクターイベント2");
            }
            if (characterEvent3Button != null)
            {
                SetupButtonEventTrigger(characterEvent3Button.gameObject, "キャラクターイベント3");
            }
            if (characterEvent4Button != null)
            {
                SetupButtonEventTrigger(characterEvent4Button.gameObject, "キャラクターイベント4");
            }
            if (characterEvent5Button != null)
            {
                SetupButtonEventTrigger(characterEvent5Button.gameObject, "キャラクターイベント5");
            }
            if (characterEvent6Button != null)
            {
                SetupButtonEventTrigger(characterEvent6Button.gameObject, "キャラクターイベント6");
            }
            if (characterEvent7Button != null)
            {
                SetupButtonEventTrigger(characterEvent7Button.gameObject, "キャラクターイベント7");
            }

            // characterEventButton内のその他のボタンにもEventTriggerを追加
            if (characterEventButton != null)
            {
                // The parameterless GetComponentsInChildren skips inactive children, so only
                // buttons active at Init time get triggers; the seven named buttons are excluded
                // because they were hooked above.
                Button[] allEventButtons = characterEventButton.GetComponentsInChildren<Button>();
                foreach (Button button in allEventButtons)
                {
                    if (button != null && button != characterEvent1Button && button != characterEvent2Button &&
                        button != characterEvent3Button && button != characterEvent4Button && button != characterEvent5Button &&
                        button != characterEvent6Button && button != characterEvent7Button)
                    {
                        SetupButtonEventTrigger(button.gameObject, "その他のイベントボタン");
                    }
                }
            }
        }

        /// <summary>
        /// 指定されたターゲットにEventTriggerを追加する
        /// </summary>
        /// <param name="target">対象のターゲット</param>
        /// <param name="buttonName">ボタン名</param>
        private void SetupButtonEventTrigger(GameObject target, string buttonName = "")
        {
            if (target == null) return;

            // 既存のEventTriggerがあるかチェック
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            // An existing EventTrigger is reused and the two new entries are appended to its list
            // alongside any already configured there.
            if (trigger == null)
            {
                // EventTriggerが無い場合は新規追加
                trigger = target.AddComponent<EventTrigger>();
            }

            // OnPointerEnterイベントを追加（マウスによるフォーカス検知）
            var pointerEnterEntry = new EventTrigger.Entry();
            pointerEnterEntry.eventID = EventTriggerType.PointerEnter;
            // The lambda captures buttonName, so each trigger reports its own label; the event
            // data argument is not used.
            pointerEnterEntry.callback.AddListener((eventData) =>
            {
                OnButtonFocused(buttonName);
            });
            trigger.triggers.Add(pointerEnterEntry);

            // OnSelectイベントを追加（選択による検知）
            var selectEntry = new EventTrigger.Entry();
            selectEntry.eventID = EventTriggerType.Select;
            selectEntry.callback.AddListener((eventData) =>
            {
                OnButtonFocused(buttonName);
            });
            trigger.triggers.Add(selectEntry);

            Debug.Log("CharactersWindowBehavior: " + buttonName + "にEventTriggerを追加しました");
        }

        /// <summary>
        /// フォーカス情報をクリアして選択中のキャラクター情報を表示
        /// </summary>
        private void ClearFocusAndShowSelectedCharacter()
        {
            Debug.Log("CharactersWindowBehavior: フォーカス情報をクリアして選択中のキャラクターを表示開始");

            // LobbyWindowBehaviorのフォーカス情報をクリア
            if (LobbyWindowBehavior.Instance != null)
            {
                LobbyWindowBehavior.Instance.OnCharacterSelected(); // 選択中のキャラ情報を表示
                Debug.Log("CharactersWindowBehavior: LobbyWindowBehaviorのフォーカス情報をクリアしました");
            }

            // 選択中のキャラクター情報を強制的に表示
            ShowSelectedCharacterInfo();
        }

        /// <summary>
        /// 選択中のキャラクター情報を強制的に表示
        /// </summary>
        private void ShowSelectedCharacterInfo()
        {
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            // The saved ID is checked against the database count, not the items mapping, so an
            // unavailable character that is still saved as selected is drawn too.
            if (charactersSave != null && charactersSave.SelectedCharacterId >= 0 && charactersSave.SelectedCharacterId < database.CharactersCount)
            {
                var characterData = database.GetCharacterData(charactersSave.SelectedCharacterId);
                if (characterData != null)
                {
                    Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {charactersSave.SelectedCharacterId}, Name: {characterData.Name})の情報を表示します");

                    UpdateCharacterDisplay(characterData);

                    // LobbyWindowBehaviorの表示も強制更新
                    if (LobbyWindowBehavior.Instance != null)
                    {
                        Debug.Log("CharactersWindowBehavior: LobbyWindowBehaviorの表示を強制更新します");
                        LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();

                        // 購入済みチェックを行ってイベントボタンの表示を設定
                        bool isPurchased = charactersSave.HasCharacterBeenBought(charactersSave.SelectedCharacterId);
                        LobbyWindowBehavior.Instance.UpdateCharacterEventButtonVisibility(isPurchased);

                        Debug.Log($"CharactersWindowBehavior: LobbyWindowBehaviorの表示更新完了 (購入済み: {isPurchased})");
                    }
                    else
                    {
                        Debug.LogWarning("CharactersWindowBehavior: LobbyWindowBehavior.Instanceがnullです");
                    }

                    Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {charactersSave.SelectedCharacterId})の情報表示完了");
                }
                else
                {
                    Debug.LogWarning($"CharactersWindowBehavior: キャラクターデータが取得できません (ID: {charactersSave.SelectedCharacterId})");
                }
            }
            else
            {
                Debug.LogWarning($"CharactersWindowBehavior: 無効なキャラクターID (charactersSave: {charactersSave != null}, ID: {charactersSave?.SelectedCharacterId}, Count: {database.CharactersCount})");
            }
        }

        /// <summary>
        /// 詳細ボタンの切り替え処理
        /// </summary>
        private void ToggleDetailDisplay()
        {
            // 表示状態を切り替え
            isDetailHidden = !isDetailHidden;

            // Both branches play the same click sound; they differ in which objects are toggled
            // and in the button label.
            if (isDetailHidden)
            {
                GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
                HideDetailObjects();
                UpdateDetailButtonText("詳細を開く");
                Debug.Log("CharactersWindowBehavior: 詳細を閉じました - Character Eventを表示");
            }
            else
            {
                GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
                ShowDetailObjects();
                UpdateDetailButtonText("詳細を閉じる");
                Debug.Log("CharactersWindowBehavior: 詳細を開きました - Character Eventを非表示");
            }

            // 切り替え後の次フレームでキャラクター表示を更新
            EasingManager.DoNextFrame(() =>
            {
                // Unity's overloaded == makes this == null true for a destroyed component, so the
                // deferred redraw is dropped if the window was destroyed or hidden during the
                // frame.
                if (this == null || this.gameObject == null || !this.gameObject.activeInHierarchy)
                {
                    return; // ゲームオブジェクトが非アクティブなら何もしない
                }
                ShowSelectedCharacterInfo();
                Debug.Log("CharactersWindowBehavior: 詳細ボタン押下後の選択中キャラクター表示完了");
            });
        }

        /// <summary>
        /// 詳細オブジェクトを表示
        /// </summary>
        private void ShowDetailObjects()
        {
            // frameObjectを非表示
            if (frameObject != null)
                frameObject.SetActive(false);

            // Detail mode swaps frameObject for the detail image and text; the event buttons are
            // hidden whatever the purchase state.
            if (detailImage != null)
                detailImage.SetActive(true);
            if (characterText != null)
                characterText.SetActive(true);

            // 詳細表示中はcharacterEventButtonを非表示
            if (characterEventButton != null)
            {
                characterEventButton.SetActive(false);
                Debug.Log("CharactersWindowBehavior: 詳細表示 - Character Eventを非表示にしました");
            }
        }

        /// <summary>
        /// 詳細オブジェクトを非表示
        /// </summary>
        private void HideDetailObjects()
        {

            // frameObjectを表示
            if (frameObject != null)
                frameObject.SetActive(true);

            // Leaving detail mode restores the frame and hides the detail image and text before
            // deciding on the event buttons.
            if (detailImage != null)
                detailImage.SetActive(false);
            if (characterText != null)
                characterText.SetActive(false);

            // characterEventButtonは購入状態に応じて表示制御
            if (characterEventButton != null)
            {
                CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
                if (charactersSave != null)
                {
                    // With a save present, the container follows the purchase state of the saved
                    // character; without one it stays hidden.
                    bool isPurchased = charactersSave.HasCharacterBeenBought(charactersSave.SelectedCharacterId);
                    characterEventButton.SetActive(isPurchased);
                    Debug.Log($"CharactersWindowBehavior: 詳細非表示 - Character Event表示状態: {(isPurchased ? "表示" : "非表示")} (購入済み: {isPurchased})");
                }
                else
                {
                    characterEventButton.SetActive(false);
                    Debug.Log("CharactersWindowBehavior: 詳細非表示 - charactersSaveがnullのためCharacter Eventを非表示");
                }
            }
        }

        /// <summary>
        /// 詳細ボタンのテキストを更新
        /// </summary>
        /// <param name="text">表示するテキスト</param>
        private void UpdateDetailButtonText(string text)
        {
            // A missing label is tolerated, so the toggle works even without visible text.
            if (detailButtonText != null)
            {
                detailButtonText.text = text;
            }
        }

        /// <summary>
        /// セーブデータから選択中のキャラクター番号を取得
        /// </summary>
        /// <returns>選択中のキャラクター番号、取得できない場合は-1</returns>
        public static int GetSelectedCharacterNumber()
        {
            // Returns the database record's Id minus one for the saved character, or -1 when the
            // window, its database or the save is missing or the saved ID is outside the database.
            // Example: saved ID 4 whose record has Id 5 returns 4.
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (Instance == null || Instance.database == null || charactersSave == null)
            {
                Debug.LogWarning("[CharactersWindowBehavior] GetSelectedCharacterNumber: not ready " +
                    $"(Instance={(Instance != null)}, DB={(Instance?.database != null)}, Save={(charactersSave != null)})");
                return -1;
            }

            // 選択中のキャラクターIDを取得
            int selectedId = charactersSave.SelectedCharacterId;

            // キャラクターデータを安全に検索・検証
            if (selectedId >= 0 && selectedId < Instance.database.CharactersCount)
            {
                var characterData = Instance.database.GetCharacterData(selectedId);
                if (characterData != null)
                {
                    Debug.Log($"キャラID:{characterData.Id}");
                    return characterData.Id - 1; // 0始まりに変換
                }
            }
            return -1;
        }

        /// <summary>
        /// Sets currentSelectedIndex from the saved ID. An ID with no item falls back to item 0 and
        /// writes that item's character ID back to the save. Example: saved ID 0 unavailable and
        /// items built from IDs 1 and 2 give index 0 and a save set to 1. The save must exist.
        /// </summary>
        private void InitializeFromSaveData()
        {
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            int targetCharacterId = charactersSave.SelectedCharacterId;
            Debug.Log("InitializeFromSaveData:" + targetCharacterId.ToString());

            // キャラクターIDからアイテムインデックスを取得
            if (characterIdToItemIndex.ContainsKey(targetCharacterId))
            {
                currentSelectedIndex = characterIdToItemIndex[targetCharacterId];
            }
            else
            {
                // フォールバック: 最初の利用可能なキャラクター
                if (items.Count > 0)
                {
                    currentSelectedIndex = 0;
                    if (itemIndexToCharacterId.ContainsKey(0))
                    {
                        charactersSave.SetSelectedCharacterId(itemIndexToCharacterId[0]);
                    }
                }
                else
                {
                    currentSelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// セーブデータのキャラクター選択変更イベントリスナー
        /// 他の箇所からのキャラクター変更を検知して
        /// CharactersWindowBehavior の状態を更新
        /// </summary>
        private void OnSelectedCharacterChangedInSave()
        {
            // Unknown IDs only log a warning and leave currentSelectedIndex unchanged; known IDs
            // update it, refresh event buttons and the lobby now and again next frame, then
            // rebuild navigation.
            int newCharacterId = LobbyWindowBehavior.GetCharactersSave().SelectedCharacterId;
            Debug.Log($"CharactersWindowBehavior: キャラクター選択変更イベント受信 (新しいID: {newCharacterId})");

            // キャラクターIDからアイテムインデックスを取得
            if (characterIdToItemIndex.ContainsKey(newCharacterId))
            {
                currentSelectedIndex = characterIdToItemIndex[newCharacterId];
                // SVR_Eventボタンの状態を更新
                UpdateSVREventButtons();

                // キャラクター確定後にLobbyWindowBehaviorを強制更新
                if (LobbyWindowBehavior.Instance != null)
                {
                    Debug.Log("CharactersWindowBehavior: OnSelectedCharacterChangedInSaveでLobbyWindowBehavior表示更新開始");
                    LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();

                    // 1フレーム遅延で再更新
                    EasingManager.DoNextFrame(() =>
                    {
                        if (this == null || this.gameObject == null)
                        {
                            return; // オブジェクトが破棄済みなら何もしない
                        }
                        if (LobbyWindowBehavior.Instance != null)
                        {
                            LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                            Debug.Log("CharactersWindowBehavior: OnSelectedCharacterChangedInSaveでの遅延表示更新完了");
                        }
                    });
                }

                // ResetNavigation re-reads whether event button 1 is active and interactable to
                // set the right and down targets, so it runs after the event button update above.
                ResetNavigation();
                Debug.Log($"キャラクター確定 (セーブデータから): インデックス {currentSelectedIndex}, キャラクターID {newCharacterId}");
                Debug.Log($"SelectedCharacterNumber: {SelectedCharacterNumber}");
            }
            else
            {
                Debug.LogWarning($"CharactersWindowBehavior: キャラクターID {newCharacterId} は利用不可またはマッピングが存在しません");
            }
        }

        /// <summary>
        /// セーブファイル削除時の対応処理
        /// </summary>
        private void OnSaveFileDeleted()
        {
            // Works in steps across frames: now it drops the subscription to the old save and
            // clears both indices; next frame LobbyWindowBehavior resets its cached save; the
            // frame after, it subscribes to whatever save is then returned, re-derives the
            // selection and redraws, with one last lobby redraw a frame later.
            Debug.Log("CharactersWindowBehavior: セーブファイル削除開始");

            // 古いセーブデータのイベント購読を解除
            CharactersSave charactersSaveForUnsub = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSaveForUnsub != null)
            {
                charactersSaveForUnsub.onSelectedCharacterChanged -= OnSelectedCharacterChangedInSave;
                Debug.Log("CharactersWindowBehavior: 古いイベント購読を解除");
            }

            // キャラクター選択インデックスを即時リセット
            currentSelectedIndex = -1;
            currentCursorIndex = -1;

            EasingManager.DoNextFrame(() =>
            {
                // Each step repeats the destroyed-object check, since the window may be torn down
                // between any two frames of the sequence.
                if (this == null || this.gameObject == null)
                {
                    return; // オブジェクトが破棄済みなら何もしない
                }

                Debug.Log("CharactersWindowBehavior: 1フレーム後のリセット処理開始");

                // LobbyWindowBehaviorの静的変数をリセット
                LobbyWindowBehavior.ResetCharactersSave();
                Debug.Log("CharactersWindowBehavior: LobbyWindowBehaviorの静的変数をリセット");

                // 2フレーム目：新しいCharactersSaveの購読開始
                EasingManager.DoNextFrame(() =>
                {
                    if (this == null || this.gameObject == null)
                    {
                        return;
                    }
                    Debug.Log("CharactersWindowBehavior: 2フレーム後のリセット処理開始");

                    // 新しいCharactersSaveの購読開始
                    CharactersSave newCharactersSave = LobbyWindowBehavior.GetCharactersSave();
                    if (newCharactersSave != null)
                    {
                        newCharactersSave.onSelectedCharacterChanged += OnSelectedCharacterChangedInSave;
                        Debug.Log($"CharactersWindowBehavior: 新しいイベント購読完了 (SelectedCharacterId: {newCharactersSave.SelectedCharacterId})");
                    }

                    // 選択状態も初期化
                    InitializeFromSaveData();

                    // キャラクター表示も強制更新（ナビゲーションはUpdateメソッドに委任）
                    UpdateCurrentCharacterDisplay();

                    // LobbyWindowBehaviorの表示更新
                    if (LobbyWindowBehavior.Instance != null)
                    {
                        Debug.Log("CharactersWindowBehavior: LobbyWindowBehaviorの強制表示更新開始");
                        LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();

                        // 次フレームで最終的な表示更新
                        EasingManager.DoNextFrame(() =>
                        {
                            if (this == null || this.gameObject == null)
                            {
                                return; // オブジェクトが破棄済みなら何もしない
                            }
                            if (LobbyWindowBehavior.Instance != null)
                            {
                                LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                                Debug.Log("CharactersWindowBehavior: LobbyWindowBehaviorの最終表示更新完了");
                            }
                        });
                    }

                    Debug.Log("CharactersWindowBehavior: セーブファイル削除後のリセット完了");
                });
            }); // 外側の EasingManager.DoNextFrame
        }

        /// <summary>
        /// SVR_Eventボタンの状態を更新
        /// </summary>
        private void UpdateSVREventButtons()
        {
            // SVR_Eventの静的メソッドを呼び出してボタン状態を更新
            SVR_Event.UpdateAllEventButtons();
            
            // The lobby display is redrawn now and once more on the next frame; the deferred call
            // checks Instance again because the lobby may be gone by then.
            Debug.Log($"SVR_Eventボタン状態を更新しました（選択キャラクター: {SelectedCharacterNumber}）");

            // LobbyWindowBehaviorのキャラクター表示を更新
            if (LobbyWindowBehavior.Instance != null)
            {
                Debug.Log("LobbyWindowBehaviorのキャラクター表示更新を開始");
                LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();

                // 遅延更新でレースコンディション対策
                EasingManager.DoNextFrame(() =>
                {
                    if (this == null || this.gameObject == null)
                    {
                        return; // オブジェクトが破棄済みなら何もしない
                    }
                    if (LobbyWindowBehavior.Instance != null)
                    {
                        LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                        Debug.Log("LobbyWindowBehaviorの遅延キャラクター表示更新完了");
                    }
                });

                Debug.Log("LobbyWindowBehaviorのキャラクター表示を更新しました");
            }
            else
            {
                Debug.LogWarning("LobbyWindowBehavior.InstanceがNullです");
            }
        }

        /// <summary>
        /// フォーカスされたキャラクター情報でSVR_Eventを更新
        /// </summary>
        /// <param name="characterId">フォーカスされたキャラクターID</param>
        public void UpdateCharacterEventForFocusedCharacter(int characterId)
        {
            // Negative IDs return before any work, so a save with no selection leaves the event
            // buttons untouched.
            if (characterId < 0)
            {
                return;
            }

            // Any exception during the per-button updates is logged as a warning, so this call
            // never throws out to focus or open handling.
            try
            {
                Debug.Log($"CharactersWindowBehavior: フォーカスされたキャラクター(ID: {characterId})のCharacter Event更新開始");

                // character_event1からcharacter_event7ボタン
                UpdateCharacterEventButton(characterEvent1Button, characterId, 1);
                UpdateCharacterEventButton(characterEvent2Button, characterId, 2);
                UpdateCharacterEventButton(characterEvent3Button, characterId, 3);
                UpdateCharacterEventButton(characterEvent4Button, characterId, 4);
                UpdateCharacterEventButton(characterEvent5Button, characterId, 5);
                UpdateCharacterEventButton(characterEvent6Button, characterId, 6);
                UpdateCharacterEventButton(characterEvent7Button, characterId, 7);

                // キャラクターID * 10 + 1 (例: キャラ0 → 1, キャラ1 → 11)
                int eventId = characterId * 10 + 1;
                // The ones digit of eventId is the event number and the tens are the character ID.
                // Example: character 3 gives 31.
                if (characterEvent1Button != null)
                {
                    SetCharacterEvent1ForCharacter(characterId, eventId);
                    Debug.Log($"Character Event1 設定: キャラID {characterId} -> イベントID {eventId}");
                }

                // イベントボタン状態を更新
                SVR_Event.UpdateAllEventButtons();

                Debug.Log($"CharactersWindowBehavior: フォーカスされたキャラクター(ID: {characterId})のCharacter Event更新完了");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"CharactersWindowBehavior: Failed to update Character Event for focused character: {e.Message}");
            }
        }

        /// <summary>
        /// 指定されたキャラクター専用のCharacter Event1を設定
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        /// <param name="eventId">イベントID</param>
        private void SetCharacterEvent1ForCharacter(int characterId, int eventId)
        {
            try
            {
                if (characterEvent1Button != null)
                {
                    Debug.Log($"Character Event1ボタンにキャラID {characterId}のイベント(ID: {eventId})を設定しました");

                    Debug.Log($"Character Event1 準備完了: キャラID {characterId} -> イベントID {eventId}");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"SetCharacterEvent1ForCharacter でエラー: {e.Message}");
            }
        }

        /// <summary>
        /// 選択されたキャラクター情報でSVR_Eventを更新
        /// </summary>
        /// <param name="characterId">選択されたキャラクターID</param>
        public void UpdateCharacterEventForSelectedCharacter(int characterId)
        {
            Debug.Log($"CharactersWindowBehavior: 選択されたキャラクター(ID: {characterId})のCharacter Event更新開始");

            // Delegates entirely to the focused-character path; the two differ only in their log
            // lines.
            UpdateCharacterEventForFocusedCharacter(characterId);

            Debug.Log($"CharactersWindowBehavior: 選択されたキャラクター(ID: {characterId})のCharacter Event更新完了");
        }

        /// <summary>
        /// 個別のCharacter Eventボタンを更新
        /// </summary>
        /// <param name="button">更新するボタン</param>
        /// <param name="characterId">キャラクターID</param>
        /// <param name="eventNumber">イベント番号（1-7）</param>
        private void UpdateCharacterEventButton(Button button, int characterId, int eventNumber)
        {
            // A null button skips the availability check entirely.
            if (button == null) return;

            // Example: character 2, event 5 gives ID 25, which CheckEventAvailability looks up;
            // exceptions are logged per button, so one failure does not stop the others.
            try
            {
                // キャラごとのイベントIDを生成（例: キャラ0のイベント1 = 1, キャラ1のイベント1 = 11）
                int generatedEventId = characterId * 10 + eventNumber;

                // キャラクター別のイベント可用性をチェック
                bool isEventAvailable = CheckEventAvailability(generatedEventId);

                Debug.Log($"CharactersWindowBehavior: Character {characterId} Event {eventNumber} (ID:{generatedEventId}): {(isEventAvailable ? "Available" : "Locked")}");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"CharactersWindowBehavior: Failed to update Character Event button {eventNumber}: {e.Message}");
            }
        }

        /// <summary>
        /// 指定されたイベントが利用可能かチェック
        /// </summary>
        /// <param name="eventId">チェックするイベントID</param>
        /// <returns>利用可能かどうか</returns>
        private bool CheckEventAvailability(int eventId)
        {
            // Reads the PlayerPrefs key Event_{id}_Unlocked, where a missing key defaults to 0 and
            // only a stored 1 counts as unlocked. IDs 1, 11, 21 and 31, the first event of
            // characters 0 to 3, are always unlocked.
            try
            {
                // PlayerPrefsからイベントの解放状態をチェック
                bool isUnlocked = PlayerPrefs.GetInt($"Event_{eventId}_Unlocked", 0) == 1;

                // 一部キャラクターの最初のイベントは解放済みとする
                if (eventId == 1 || eventId == 11 || eventId == 21 || eventId == 31)
                {
                    isUnlocked = true;
                }

                return isUnlocked;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"CharactersWindowBehavior: Failed to check event availability for ID {eventId}: {e.Message}");
                // Any failure counts as locked.
                return false; // エラー時は解放しない
            }
        }

        /// <summary>
        /// Character Eventボタンを初期化状態にリセット
        /// </summary>
        public void ResetCharacterEventButtons()
        {
            try
            {
                Debug.Log("CharactersWindowBehavior: Character Event buttons reset");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"CharactersWindowBehavior: Failed to reset Character Event buttons: {e.Message}");
            }
        }

        /// <summary>
        /// Subscriptions to the item statics follow the window's active state, so a hidden window
        /// ignores item selection and focus broadcasts; OnDisable removes exactly the same two.
        /// </summary>
        private void OnEnable()
        {
            CharacterItemBehavior.OnCharacterSelected += UpdateCharacterDisplay;
            CharacterItemBehavior.OnCharacterFocused += OnCharacterFocused;
        }

        private void OnDisable()
        {
            CharacterItemBehavior.OnCharacterSelected -= UpdateCharacterDisplay;
            CharacterItemBehavior.OnCharacterFocused -= OnCharacterFocused;
        }

        private void UpdateCharacterDisplay(CharacterData characterData)
        {
            // introduction and lines are written without null checks, unlike the two images, so
            // both must be assigned.
            if (characterData == null)
            {
                return;
            }

            introduction.text = characterData.Introduction ?? "";

            if (characterImage != null)
            {
                characterImage.sprite = characterData.ImageCharacter;
            }

            if (characterImageName != null)
            {
                characterImageName.sprite = characterData.ImageName;
            }

            lines.text = characterData.Lines ?? "";

            // ゲーム状態がtrialModeかどうかを確認
            if (GameState.Trial)
            {
                string trialText = characterData.TrialMessage ?? "";
                characterTrialText.text = trialText;

                // The lazy pattern removes each tag on its own. Example: "<b>Hi</b> there" becomes
                // "Hi there"; a "<" with no closing ">" is left as it is.
                string cleanText = System.Text.RegularExpressions.Regex.Replace(trialText, @"<.*?>", string.Empty);
                characterTrialText2.text = cleanText;
            }
            else
            {
                // trialMode以外の場合はテキストを非表示
                characterTrialText.text = "";
                characterTrialText2.text = "";
            }
        }

        /// <summary>
        /// Focus only refreshes the two trial texts; introduction, lines and images keep showing
        /// the confirmed character.
        /// </summary>
        private void OnCharacterFocused(CharacterData characterData, bool isPurchased)
        {
            if (characterData == null)
            {
                return;
            }

            // ゲーム状態がtrialModeかどうかを確認
            if (GameState.Trial)
            {
                string trialText = characterData.TrialMessage ?? "";
                characterTrialText.text = trialText;

                string cleanText = System.Text.RegularExpressions.Regex.Replace(trialText, @"<.*?>", string.Empty);
                characterTrialText2.text = cleanText;
            }
            else
            {
                // trialMode以外の場合はテキストを非表示
                characterTrialText.text = "";
                characterTrialText2.text = "";
            }
        }

        public void UpdateCurrentCharacterDisplay()
        {
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            // Only the database range is checked, so the save must be non-null and an unavailable
            // saved character is still drawn.
            if (charactersSave.SelectedCharacterId >= 0 && charactersSave.SelectedCharacterId < database.CharactersCount)
            {
                Debug.Log(charactersSave.SelectedCharacterId);
                var characterData = database.GetCharacterData(charactersSave.SelectedCharacterId);
                UpdateCharacterDisplay(characterData);
            }
        }

        private void EnableCharacterTexts()
        {
            if (characterEventButton != null)
                characterEventButton.SetActive(true);
            if (characterText != null)
                characterText.SetActive(true);
        }

        private void DisableCharacterTexts()
        {
            // Used by Close; HideDetailObjects, which Close runs afterwards, may switch the event
            // buttons back on depending on purchase state.
            if (characterEventButton != null)
                characterEventButton.SetActive(false);
            if (characterText != null)
                characterText.SetActive(false);
        }

        public void Open()
        {
            // Order: unblock input, refresh the save, activate, draw, apply the detail state,
            // rebuild navigation, refresh event info, add input handlers; cursor placement waits
            // one frame.
            Debug.Log("CharactersWindowBehavior: Open開始");

            // 入力ブロックを解除
            IsBlockingInput = false;

            // Openごとに最新の参照を取得
            LobbyWindowBehavior.ForceRefreshCharactersSave();

            // Activation comes before drawing and navigation so that the activeInHierarchy checks
            // inside them, such as event button 1's in ResetNavigation, see the window as active.
            gameObject.SetActive(true);
            UpdateCurrentCharacterDisplay();

            // 現在の設定を適用
            if (isDetailHidden)
            {
                HideDetailObjects();
                UpdateDetailButtonText("詳細を開く");
            }
            else
            {
                ShowDetailObjects();
                UpdateDetailButtonText("詳細を閉じる");
            }

            // ナビゲーションを初期化
            ResetNavigation();

            // character_eventボタンを更新
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSave != null)
            {
                UpdateCharacterEventForSelectedCharacter(charactersSave.SelectedCharacterId);
            }

            // Handlers are added on every Open and removed in Close, so each Open must be paired
            // with a Close, or a second Open makes each handler run twice.
            GameController.InputManager.InputAsset.UI.Back.performed += OnBackInputClicked;
            GameController.InputManager.InputAsset.UI.Submit.performed += OnSubmitInputClicked;
            GameController.InputManager.onInputChanged += OnInputChanged;

            // 戻るボタンフラグをリセット（ウィンドウを開くときは常にリセット）
            EasingManager.DoNextFrame(() =>
            {
                // 戻るボタン処理中フラグをリセット
                isBackButtonPressed = false;

                // BackButtonComponentの強制リセット
                if (backButtonComponent != null)
                {
                    backButtonComponent.ResetBackProcessing();
                }

                Debug.Log("CharactersWindowBehavior: 戻るボタンフラグをリセット");

                // The back flags are cleared before this check, so even a window hidden in the
                // meantime ends with back processing reset.
                if (!gameObject.activeInHierarchy)
                {
                    Debug.Log("CharactersWindowBehavior: ウィンドウが非アクティブのため、初期選択処理をスキップ");
                    return; // ウインドウ非アクティブなら実行しない
                }

                // The cursor goes to the saved character's item, else item 0, else the back button
                // with the cursor at -1.
                if (items.Count > 0)
                {
                    CharactersSave charactersSaveEntry = LobbyWindowBehavior.GetCharactersSave();
                    Debug.Log($"CharactersWindowBehavior: Open時のキャラクターID確認 (SelectedCharacterId: {charactersSaveEntry.SelectedCharacterId})");

                    // SelectedCharacterIdからアイテムインデックスを取得
                    if (characterIdToItemIndex.ContainsKey(charactersSaveEntry.SelectedCharacterId))
                    {
                        int targetItemIndex = characterIdToItemIndex[charactersSaveEntry.SelectedCharacterId];
                        items[targetItemIndex].Select();
                        currentCursorIndex = targetItemIndex;
                        Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {charactersSaveEntry.SelectedCharacterId}, インデックス: {targetItemIndex})にカーソルを設定しました");
                    }
                    else
                    {
                        // フォールバック: 最初のアイテム
                        items[0].Select();
                        currentCursorIndex = 0;
                        Debug.Log("CharactersWindowBehavior: 選択中キャラクターが無効のため、最初のアイテムにカーソルを設定しました");
                    }
                }
                else
                {
                    // キャラクターがない場合は戻るボタンを選択
                    EventSystem.current.SetSelectedGameObject(backButton.gameObject);
                    currentCursorIndex = -1;
                    Debug.Log("CharactersWindowBehavior: アイテムがないため、戻るボタンを選択しました");
                }
            });
        }

        /// <summary>
        /// Scans forward from currentIndex + 1, skipping null, inactive or non-interactable
        /// buttons, and returns null when none remain. Example: with event buttons 2 and 3
        /// inactive, a search from index 0 returns event button 4.
        /// </summary>
        private Selectable FindNextActiveEventButton(Button[] buttons, int currentIndex)
        {
            for (int i = currentIndex + 1; i < buttons.Length; i++)
            {
                if (buttons[i] != null && buttons[i].gameObject.activeInHierarchy && buttons[i].interactable)
                {
                    return buttons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Backward mirror of FindNextActiveEventButton: scans from currentIndex - 1 down to 0
        /// under the same conditions and returns null when none qualify.
        /// </summary>
        private Selectable FindPreviousActiveEventButton(Button[] buttons, int currentIndex)
        {
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                if (buttons[i] != null && buttons[i].gameObject.activeInHierarchy && buttons[i].interactable)
                {
                    return buttons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Treats items as a three-column grid with item i at row i / 3, column i % 3. Edge rows
        /// leave to detailButton from column 0 and to backButton from columns 1 and 2; the right
        /// column and the last item leave to event button 1 when usable. Back, detail and event
        /// buttons then get their own links.
        /// </summary>
        public void ResetNavigation()
        {
            // アイテムのナビゲーション設定
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;

                // 上のナビゲーション (3つ上のアイテム)
                int upIndex = i - 3;
                // Example with 7 items: item 4 (row 1, column 1) goes up to item 1, while item 1
                // has no row above and goes up to backButton.
                if (upIndex >= 0)
                {
                    nav.selectOnUp = items[upIndex].Selectable;
                }
                else
                {
                    // 最上段の場合は詳細ボタンまたは戻るボタンに
                    int col = i % 3; // 0:左、1:中、2:右
                    if (col == 0)
                    {
                        nav.selectOnUp = detailButton;
                    }
                    else if (col == 1)
                    {
                        nav.selectOnUp = backButton;
                    }
                    else // col == 2
                    {
                        nav.selectOnUp = backButton;
                    }
                }

                // 左のナビゲーション
                int leftIndex = i - 1;
                // Left-column items get no left target, and in Explicit mode that stops movement
                // at the edge.
                if (i % 3 == 0) // 左端の場合
                {
                    nav.selectOnLeft = null; // 左端には左のナビゲーションを設定しない
                }
                else if (leftIndex >= 0)
                {
                    nav.selectOnLeft = items[leftIndex].Selectable;
                }

                // 右のナビゲーション
                int rightIndex = i + 1;
                // Example with 7 items: items 2 and 5 are in the right column and item 6 is last,
                // so all three link right to event button 1 when it is active and interactable,
                // otherwise to nothing.
                if (i % 3 == 2 || rightIndex >= items.Count) // 右端または最後の要素の場合
                {
                    // イベントボタン1が利用可能ならそこへ移動
                    if (characterEvent1Button != null && characterEvent1Button.gameObject.activeInHierarchy && characterEvent1Button.interactable)
                    {
                        nav.selectOnRight = characterEvent1Button;
                    }
                    else
                    {
                        nav.selectOnRight = null;
                    }
                }
                else if (rightIndex < items.Count)
                {
                    nav.selectOnRight = items[rightIndex].Selectable;
                }

                // 下のナビゲーション (3つ下のアイテム)
                int downIndex = i + 3;
                // Example with 7 items: item 3 goes down to item 6; items 4 and 5 have nothing
                // three below and go to backButton, and item 6 in column 0 goes to detailButton.
                if (downIndex < items.Count)
                {
                    nav.selectOnDown = items[downIndex].Selectable;
                }
                else
                {
                    // 最下段の場合は詳細ボタンまたは戻るボタンに
                    int col = i % 3;
                    if (col == 0)
                    {
                        nav.selectOnDown = detailButton;
                    }
                    else if (col == 1)
                    {
                        nav.selectOnDown = backButton;
                    }
                    else // col == 2
                    {
                        nav.selectOnDown = backButton;
                    }
                }

                item.Selectable.navigation = nav;
            }

            // BackButtonのナビゲーション設定
            if (items.Count > 0)
            {
                var backNav = new Navigation();
                backNav.mode = Navigation.Mode.Explicit;

                // 上: 最下段の中央列のアイテム
                int lastRowStart = (items.Count / 3) * 3;
                // lastRowStart is the first index of the last row: 7 items give 6, while 6 items
                // give 6, past the end, so it steps back to 3. The middle of that row is then
                // clamped to the last item: 7 items give 6 (7 clamped), 6 items give 4.
                if (lastRowStart >= items.Count)
                {
                    lastRowStart -= 3; // 要素がなくなった場合は1行前を参照
                }
                int lastRowCenterIndex = lastRowStart + 1; // 中央列
                if (lastRowCenterIndex >= items.Count)
                {
                    lastRowCenterIndex = items.Count - 1; // 要素がなくなった場合は最後の要素
                }

                backNav.selectOnUp = items[lastRowCenterIndex].Selectable;

                // 下: 利用可能なイベントボタンへ
                if (characterEvent1Button != null && characterEvent1Button.gameObject.activeInHierarchy && characterEvent1Button.interactable)
                {
                    backNav.selectOnDown = characterEvent1Button;
                    backNav.selectOnRight = characterEvent1Button;
                }
                else
                {
                    backNav.selectOnDown = null; // 利用可能なイベントボタンがない場合
                    backNav.selectOnRight = null;
                }
                backNav.selectOnLeft = detailButton;

                backButton.navigation = backNav;

                // 詳細ボタンのナビゲーション設定
                var detailNav = new Navigation();
                detailNav.mode = Navigation.Mode.Explicit;

                // 上: 最下段の左列のアイテム
                int detailLastRowStart = (items.Count / 3) * 3;
                // The detail button's up target is the first item of the last row, found the same
                // way as for the back button: 7 items give 6, 6 items give 3.
                if (detailLastRowStart >= items.Count)
                {
                    detailLastRowStart -= 3; // 要素がなくなった場合は1行前を参照
                }
                int detailLastRowLeftIndex = detailLastRowStart; // 左列
                if (detailLastRowLeftIndex >= items.Count)
                {
                    detailLastRowLeftIndex = items.Count - 1;
                    for (; detailLastRowLeftIndex >= 0 && detailLastRowLeftIndex % 3 != 0; detailLastRowLeftIndex--)
                    {
                        // 左列以外をスキップ
                    }
                }

                if (detailLastRowLeftIndex >= 0 && detailLastRowLeftIndex < items.Count)
                {
                    detailNav.selectOnUp = items[detailLastRowLeftIndex].Selectable;
                }
                else
                {
                    // フォールバック: 最初のアイテム
                    detailNav.selectOnUp = items[0].Selectable;
                }

                // 下: 利用可能なイベントボタンへ
                if (characterEvent1Button != null && characterEvent1Button.gameObject.activeInHierarchy && characterEvent1Button.interactable)
                {
                    detailNav.selectOnDown = characterEvent1Button;
                }
                else
                {
                    detailNav.selectOnDown = null; // 利用可能なイベントボタンがない場合
                }
                detailNav.selectOnLeft = detailButton; // 自分自身に
                detailNav.selectOnRight = backButton; // 戻るボタンへ

                detailButton.navigation = detailNav;

                // キャラクターイベントボタンのナビゲーション設定（表示状態に応じて動的設定）
                SetupCharacterEventButtonsNavigation();
            }
            else
            {
                // アイテムがない場合のボタン設定
                var backNav = new Navigation();
                // With no items, the back and detail buttons only link to each other horizontally
                // and have no vertical moves.
                backNav.mode = Navigation.Mode.Explicit;
                backNav.selectOnUp = null;
                backNav.selectOnDown = null;
                backNav.selectOnLeft = detailButton;
                backNav.selectOnRight = null;

                backButton.navigation = backNav;

                // アイテムがない場合の詳細ボタン設定
                var detailNav = new Navigation();
                detailNav.mode = Navigation.Mode.Explicit;
                detailNav.selectOnUp = null; // 上下のナビゲーションなし
                detailNav.selectOnDown = null;
                detailNav.selectOnLeft = null;
                detailNav.selectOnRight = backButton;

                detailButton.navigation = detailNav;
            }
        }

        /// <summary>
        /// キャラクターイベントボタンの上下ナビゲーションを表示状態に応じて動的に設定
        /// </summary>
        private void SetupCharacterEventButtonsNavigation()
        {
            // イベントボタンの配列を作成
            Button[] allEventButtons = new Button[]
            {
                characterEvent1Button,
                characterEvent2Button,
                characterEvent3Button,
                characterEvent4Button,
                characterEvent5Button,
                characterEvent6Button,
                characterEvent7Button
            };

            // 左に戻る先として、最後の右列のアイテムを探す
            int navigationTargetIndex = -1;
            // Left from any event button returns to the last right-column item, or to the last
            // item when there is no right column. Example: 7 items give index 5; 2 items give
            // index 1.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (i % 3 == 2) // 右列の要素が見つかったら
                {
                    navigationTargetIndex = i;
                    break;
                }
            }

            // 右列の要素がない場合は最後のアイテムを使用
            if (navigationTargetIndex == -1 && items.Count > 0)
            {
                navigationTargetIndex = items.Count - 1;
            }

            // characterEvent1ボタンのナビゲーション設定
            if (characterEvent1Button != null)
            {
                // Event button 1 always goes up to backButton and down to the next active event
                // button, skipping hidden ones.
                var nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;

                // 上: backButtonへ
                nav.selectOnUp = backButton;

                // 下: 次の利用可能なイベントボタン
                nav.selectOnDown = FindNextActiveEventButton(allEventButtons, 0);

                // 左: キャラクターアイテムへ戻る
                if (navigationTargetIndex >= 0 && navigationTargetIndex < items.Count)
                {
                    nav.selectOnLeft = items[navigationTargetIndex].Selectable;
                }
                else if (items.Count > 0)
                {
                    nav.selectOnLeft = items[items.Count - 1].Selectable;
                }
                else
                {
                    nav.selectOnLeft = null;
                }

                // 右: なし
                nav.selectOnRight = null;

                characterEvent1Button.navigation = nav;
            }

            // 他のcharacterEventボタンのナビゲーション設定
            for (int i = 1; i < allEventButtons.Length; i++)
            {
                if (allEventButtons[i] != null)
                {
                    // Buttons 2 to 7 move up and down to their nearest usable neighbours, so
                    // hidden events are skipped without breaking the chain; the last has no down
                    // target.
                    var nav = new Navigation();
                    nav.mode = Navigation.Mode.Explicit;

                    // 上: 前の利用可能なイベントボタン
                    nav.selectOnUp = FindPreviousActiveEventButton(allEventButtons, i);

                    // 下: 次の利用可能なイベントボタン
                    nav.selectOnDown = (i == allEventButtons.Length - 1) ? null : FindNextActiveEventButton(allEventButtons, i);

                    // 左: キャラクターアイテムへ戻る
                    if (navigationTargetIndex >= 0 && navigationTargetIndex < items.Count)
                    {
                        nav.selectOnLeft = items[navigationTargetIndex].Selectable;
                    }
                    else if (items.Count > 0)
                    {
                        nav.selectOnLeft = items[items.Count - 1].Selectable;
                    }
                    else
                    {
                        nav.selectOnLeft = null;
                    }

                    // 右: なし
                    nav.selectOnRight = null;

                    allEventButtons[i].navigation = nav;
                }
            }
        }

        public void OnItemNavigated(CharacterItemBehavior selectedItem)
        {

            // IndexOf returns -1 for an item not in the list, and that value is stored as the
            // cursor.
            currentCursorIndex = items.IndexOf(selectedItem);

            if (scrollView == null || selectedItem == null || selectedItem.Rect == null)
            {
                return;
            }

            // The item's position is taken in the scroll view's local space, with the view centre
            // at 0. Example: view height 600 and item at y = 320 exceeds 300, so the content moves
            // down by the item height plus 37; at y = -320 it moves up by the same amount. Each
            // call moves one step at most.
            var selectedPosition = (Vector2)scrollView.transform.InverseTransformPoint(selectedItem.Rect.position);
            var height = scrollView.GetComponent<RectTransform>().rect.height;
            var itemHeight = selectedItem.Rect.rect.height;

            if (selectedPosition.y > height / 2f)
            {
                scrollView.content.localPosition = new Vector2(
                    scrollView.content.localPosition.x,
                    scrollView.content.localPosition.y - itemHeight - 37);
            }

            if (selectedPosition.y < -height / 2f)
            {
                scrollView.content.localPosition = new Vector2(
                    scrollView.content.localPosition.x,
                    scrollView.content.localPosition.y + itemHeight + 37);
            }
        }

        public void OnCharacterConfirmed(int confirmedIndex)
        {
            Debug.Log($"CharactersWindowBehavior: キャラクター確定開始 (アイテムインデックス: {confirmedIndex})");

            // Takes an item index, not a character ID; out-of-range indexes are ignored silently
            // and a missing mapping logs an error.
            if (confirmedIndex >= 0 && confirmedIndex < items.Count)
            {
                // アイテムインデックスからキャラクターIDを取得
                if (itemIndexToCharacterId.ContainsKey(confirmedIndex))
                {
                    int confirmedCharacterId = itemIndexToCharacterId[confirmedIndex];
                    Debug.Log($"CharactersWindowBehavior: アイテムインデックス {confirmedIndex} -> キャラクターID {confirmedCharacterId}");

                    var selectedCharacterItem = items[confirmedIndex];
                    // Order: the item performs its own selection first, then takes the cursor,
                    // event buttons refresh, the lobby redraws next frame, and navigation is
                    // rebuilt last so it sees the refreshed event button state.
                    selectedCharacterItem.PerformSelection();

                    // 選択してカーソルを合わせる
                    selectedCharacterItem.Select();
                    currentCursorIndex = confirmedIndex;

                    // キャラ確定後にイベントボタン状態を更新
                    UpdateSVREventButtons();

                    // キャラクター確定後にLobbyWindowBehaviorを次フレームで更新
                    EasingManager.DoNextFrame(() =>
                    {
                        if (this == null || this.gameObject == null)
                        {
                            return; // オブジェクトが破棄済みなら何もしない
                        }
                        if (LobbyWindowBehavior.Instance != null)
                        {
                            LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                            Debug.Log($"キャラクター確定後のLobbyWindowBehavior表示更新完了");
                        }
                    });

                    ResetNavigation();
                    Debug.Log($"キャラクター確定 (手動): アイテムインデックス {confirmedIndex}, キャラクターID {confirmedCharacterId}");
                }
                else
                {
                    Debug.LogError($"CharactersWindowBehavior: アイテムインデックス {confirmedIndex} のマッピングが見つかりません");
                }
            }
        }

        private void OnSubmitInputClicked(InputAction.CallbackContext context)
        {
            // Enterキーまたはジョイパッド決定の場合はスキップ
            bool isEnterPressed = Keyboard.current != null && Keyboard.current.enterKey.isPressed;
            bool isJoystickSubmit = Gamepad.current != null && (Gamepad.current.buttonSouth.isPressed || Gamepad.current.startButton.isPressed);

            // Returns when Enter or the gamepad South or Start button is held, so this handler
            // acts only for submit bindings other than those keys.
            if (isEnterPressed || isJoystickSubmit)
            {
                Debug.Log("OnSubmitInputClicked - Enterキーまたはジョイパッド決定が押されたため処理をスキップ");
                return;
            }

            var selectedObject = EventSystem.current.currentSelectedGameObject;

            if (selectedObject == backButton.gameObject)
            {
                backButton.onClick?.Invoke();
            }
            else if (selectedObject == detailButton.gameObject)
            {
                Debug.Log("CharactersWindowBehavior: OnSubmitInputClicked - 詳細ボタンが選択中、実行します");
                detailButton.onClick?.Invoke();
            }
            else if (currentCursorIndex >= 0 && currentCursorIndex < items.Count)
            {
                var item = items[currentCursorIndex];

                // フォーカスされているかを確認
                if (selectedObject == item.Selectable.gameObject)
                {
                    OnCharacterConfirmed(currentCursorIndex);
                }
            }
        }

        /// <summary>
        /// True when the item's position lies strictly within half the view height of the view's
        /// local centre; horizontal position is ignored. Example: height 600 accepts y between -300
        /// and 300, exclusive.
        /// </summary>
        private bool IsItemOnScreen(CharacterItemBehavior item)
        {
            if (scrollView == null || item == null || item.Rect == null)
            {
                return false;
            }

            var selectedPosition = (Vector2)scrollView.transform.InverseTransformPoint(item.Rect.position);
            var height = scrollView.GetComponent<RectTransform>().rect.height;

            return selectedPosition.y < height / 2f && selectedPosition.y > -height / 2f;
        }

        private void OnBackInputClicked(InputAction.CallbackContext context)
        {
            // ポップアップ表示中はcancelButtonをトリガーする
            if (IsPopupOpen() && cancelButton != null && cancelButton.gameObject.activeInHierarchy && cancelButton.interactable)
            {
                EventSystem.current.SetSelectedGameObject(cancelButton.gameObject);
                cancelButton.onClick?.Invoke();
                Debug.Log("CharactersWindowBehavior: Popup中のBack入力 → cancelButtonを実行しました");
                return;
            }

            if (backButtonComponent != null)
            {
                backButtonComponent.OnBackInputPressed(context);
            }
            else
            {
                backButton.onClick?.Invoke();
            }
        }

        private void OnInputChanged(InputType prevInput, InputType inputType)
        {
            // Acts only when the previous input type was UIJoystick. Fallback order: detail button
            // while the text shows, saved character if on screen, first on-screen item, saved
            // character anywhere, first item, back button.
            if (IsPopupOpen())
            {
                return; // ポップアップ表示中は入力変更を無視する
            }

            if (scrollView == null || items == null)
            {
                return;
            }

            if (prevInput == InputType.UIJoystick)
            {
                // Text表示中はdetailButtonを選択
                if (characterText != null && characterText.activeInHierarchy)
                {
                    if (detailButton != null && detailButton.gameObject.activeInHierarchy && detailButton.interactable)
                    {
                        EventSystem.current.SetSelectedGameObject(detailButton.gameObject);
                        Debug.Log("CharactersWindowBehavior: OnInputChanged - detailButtonを選択状態にしました");
                    }
                    return;
                }

                // まず選択中のキャラクター（SelectedCharacterId）を画面内で優先的に探す
                bool characterSelected = false;
                CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
                if (charactersSave != null && characterIdToItemIndex.ContainsKey(charactersSave.SelectedCharacterId))
                {
                    int targetId = charactersSave.SelectedCharacterId;
                    int idx = characterIdToItemIndex[targetId];
                    if (idx >= 0 && idx < items.Count)
                    {
                        var item = items[idx];
                        if (item != null && IsItemOnScreen(item))
                        {
                            item.Select();
                            currentCursorIndex = idx;
                            characterSelected = true;
                            Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {targetId}, ItemIndex: {idx})のボタンを画面内で選択しました");
                        }
                    }
                }

                // 選択中のキャラが視界外なら、画面内のキャラで代用
                if (!characterSelected)
                {
                    // Items are scanned in list order, so the topmost visible row's left item
                    // wins.
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (IsItemOnScreen(items[i]))
                        {
                            items[i].Select();
                            currentCursorIndex = i;
                            characterSelected = true;
                            int charId = itemIndexToCharacterId.ContainsKey(i) ? itemIndexToCharacterId[i] : -1;
                            Debug.Log($"CharactersWindowBehavior: 画面内のキャラクター(ItemIndex: {i}, CharID: {charId})を選択しました");
                            break;
                        }
                    }
                }

                // 最終フォールバック
                if (!characterSelected)
                {
                    if (charactersSave != null && characterIdToItemIndex.ContainsKey(charactersSave.SelectedCharacterId))
                    {
                        int targetId = charactersSave.SelectedCharacterId;
                        int idx = characterIdToItemIndex[targetId];
                        if (idx >= 0 && idx < items.Count && items[idx] != null)
                        {
                            items[idx].Select();
                            currentCursorIndex = idx;
                            Debug.Log($"CharactersWindowBehavior: 選択中のキャラクター(ID: {targetId}, ItemIndex: {idx})のボタンを選択しました");
                        }
                        else if (items.Count > 0)
                        {
                            items[0].Select();
                            currentCursorIndex = 0;
                            Debug.Log("CharactersWindowBehavior: 選択中キャラクターのアイテムが無効のため、最初のキャラクターボタンを選択しました");
                        }
                    }
                    else
                    {
                        if (items.Count > 0)
                        {
                            items[0].Select();
                            currentCursorIndex = 0;
                            Debug.Log("CharactersWindowBehavior: 最初のキャラクターボタンを選択しました");
                        }
                        else
                        {
                            EventSystem.current.SetSelectedGameObject(backButton.gameObject);
                            currentCursorIndex = -1;
                            Debug.Log("CharactersWindowBehavior: アイテムがないためbackButtonを選択しました");
                        }
                    }
                }
            }
        }

        private void ClearFocusAndReturnToSelected()
        {
            // LobbyWindowBehaviorのフォーカス情報をクリアして選択中のキャラクターに戻す
            if (LobbyWindowBehavior.Instance != null)
            {
                // Restores the lobby's display to the confirmed character, then refreshes event
                // info for the saved ID; used both when back is pressed and on Close.
                LobbyWindowBehavior.Instance.OnCharacterSelected(); // 選択中のキャラ情報に戻す
                Debug.Log("CharactersWindowBehavior: フォーカス情報をクリアして選択中のキャラに戻しました");
            }

            // 選択中のキャラクターでイベント情報を更新
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSave != null)
            {
                UpdateCharacterEventForSelectedCharacter(charactersSave.SelectedCharacterId);
            }
        }

        public void Close()
        {
            Debug.Log("CharactersWindowBehavior: Close開始");

            // Mirror of Open: removes the input handlers added there; isBackButtonPressed is not
            // cleared here but one frame after the next Open.
            GameController.InputManager.InputAsset.UI.Back.performed -= OnBackInputClicked;
            GameController.InputManager.InputAsset.UI.Submit.performed -= OnSubmitInputClicked;
            GameController.InputManager.onInputChanged -= OnInputChanged;


            // キャラテキスト非表示
            DisableCharacterTexts();

            // Character Eventボタンを初期状態にリセット
            ResetCharacterEventButtons();

            // Selection is cleared before the window is hidden so no hidden item keeps focus.
            EventSystem.current.SetSelectedGameObject(null);

            // フォーカス情報をクリアして選択中のキャラに戻す
            ClearFocusAndReturnToSelected();

            // 詳細の表示フラグをリセット
            isDetailHidden = true;
            // Resetting isDetailHidden before HideDetailObjects makes the next Open start with the
            // frame view.
            HideDetailObjects();

            // 戻るボタンフラグをリセット
            if (backButtonComponent != null)
            {
                backButtonComponent.ResetBackProcessing();
            }

            gameObject.SetActive(false);
            Debug.Log("CharactersWindowBehavior: Close完了");
        }

        public void Clear()
        {
            // Detaches the items and this window from the save and delete events and resets both
            // indices, but keeps the items and mappings; Init rebuilds them.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Clear();
            }

            SaveManager.OnSaveFileDeleted -= OnSaveFileDeleted;

            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSave != null)
            {
                charactersSave.onSelectedCharacterChanged -= OnSelectedCharacterChangedInSave;
            }

            // BackButtonComponentのクリーンアップ
            if (backButtonComponent != null)
            {
                backButtonComponent.Cleanup();
            }

            // 選択インデックスをリセット
            currentSelectedIndex = -1;
            currentCursorIndex = -1;
        }

        public bool ConfirmCharacterByNumber(int characterNumber)
        {
            // characterNumber minus one is a character ID here, while
            // MoveCursorToCharacterByNumber treats it as an item index; the two agree only while
            // no earlier character is unavailable. Example: 3 targets ID 2.
            int targetCharacterId = characterNumber - 1;
            Debug.Log($"CharactersWindowBehavior: 番号でキャラクター確定開始 (番号: {characterNumber}, キャラクターID: {targetCharacterId})");

            if (characterIdToItemIndex.ContainsKey(targetCharacterId))
            {
                int targetItemIndex = characterIdToItemIndex[targetCharacterId];

                // Writes the save directly instead of going through an item, and succeeds only
                // when that ID has an item.
                LobbyWindowBehavior.GetCharactersSave().SetSelectedCharacterId(targetCharacterId);
                UpdateSVREventButtons();

                EasingManager.DoNextFrame(() =>
                {
                    if (this == null || this.gameObject == null)
                    {
                        return; // オブジェクトが破棄済みなら何もしない
                    }
                    if (LobbyWindowBehavior.Instance != null)
                    {
                        LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                        Debug.Log($"番号指定キャラクター確定後のLobbyWindowBehavior表示更新完了 (キャラクター番号: {characterNumber})");
                    }
                });

                Debug.Log($"番号指定キャラクター確定成功: 番号 {characterNumber}, キャラクターID {targetCharacterId}, アイテムインデックス {targetItemIndex}");
                return true;
            }
            else
            {
                Debug.LogWarning($"番号指定キャラクター確定失敗: 番号 {characterNumber} (キャラクターID {targetCharacterId}) は利用不可");
                return false;
            }
        }

        /// <summary>
        /// インデックス指定でキャラクターを確定
        /// キャラクターIDを直接指定する場合に使用
        /// </summary>
        public bool ConfirmCharacterByIndex(int index)
        {
            Debug.Log($"CharactersWindowBehavior: インデックスでキャラクター確定開始 (インデックス: {index})");

            // The argument is a character ID used as a key into the mapping, not an item position.
            if (characterIdToItemIndex.ContainsKey(index))
            {
                LobbyWindowBehavior.GetCharactersSave().SetSelectedCharacterId(index);
                UpdateSVREventButtons();

                EasingManager.DoNextFrame(() =>
                {
                    if (this == null || this.gameObject == null)
                    {
                        return; // オブジェクトが破棄済みなら何もしない
                    }
                    if (LobbyWindowBehavior.Instance != null)
                    {
                        LobbyWindowBehavior.Instance.UpdateSelectedCharacterDisplay();
                        Debug.Log($"インデックス指定キャラクター確定後のLobbyWindowBehavior表示更新完了 (キャラクターID: {index})");
                    }
                });

                Debug.Log($"インデックス指定キャラクター確定成功: キャラクターID {index}");
                return true;
            }
            else
            {
                Debug.LogWarning($"インデックス指定キャラクター確定失敗: キャラクターID {index} は利用不可");
                return false;
            }
        }

        /// <summary>
        /// カーソルをキャラクター番号に移動（確定しない）
        /// カーソルナビゲーションのみに使用
        /// </summary>
        public bool MoveCursorToCharacterByNumber(int characterNumber)
        {
            int targetItemIndex = characterNumber - 1;

            // Moves the cursor without confirming; the target is the item at position
            // characterNumber - 1, and the method returns false when it falls outside the list.
            if (targetItemIndex >= 0 && targetItemIndex < items.Count)
            {
                items[targetItemIndex].Select();
                currentCursorIndex = targetItemIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// カーソルをインデックスに移動（確定しない）
        /// カーソルナビゲーションのみに使用
        /// </summary>
        public bool MoveCursorToCharacterByIndex(int index)
        {
            if (index >= 0 && index < items.Count)
            {
                items[index].Select();
                currentCursorIndex = index;
                return true;
            }

            return false;
        }

        /// <summary>
        /// セーブデータ削除時の手動リセット
        /// LobbyWindowBehaviorのリセット後に、CharactersWindowBehaviorの状態をリセット
        /// </summary>
        public static void ManualResetAfterDeleteSave()
        {
            // LobbyWindowBehaviorのリセット
            LobbyWindowBehavior.ManualResetAfterDeleteSave();

            // Static: the lobby resets first, then the live window re-derives its selection from
            // the save and redraws in the same frame, unlike the frame-by-frame OnSaveFileDeleted.
            if (Instance != null)
            {
                Instance.currentSelectedIndex = -1;
                Instance.currentCursorIndex = -1;

                Instance.InitializeFromSaveData();
                Instance.UpdateCurrentCharacterDisplay();
            }
        }



        #region ポップアップ
        /// <summary>
        /// Plays the click sound, clicks event button 1 if it is usable, then animates the popup
        /// out: background alpha to 0 and popup to anchored position (0, -2500) with SineIn,
        /// deactivating each when done. Exceptions from event 1's handlers are logged, so the
        /// animations still start.
        /// </summary>
        private void ConfirmButtonClicked()
        {
            // ボタンサウンド
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);


            // キャラのイベント発火
            try
            {
                if (characterEvent1Button != null && characterEvent1Button.gameObject.activeInHierarchy && characterEvent1Button.interactable)
                {
                    characterEvent1Button.onClick?.Invoke();
                }
                else
                {
                    Debug.LogWarning("ConfirmButtonClicked: characterEvent1Button が無効のため、イベントを発火できません。");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"ConfirmButtonClicked: Character Event1 発火中に例外: {e.Message}");
            }

            // characterPopup背景フェードアウト開始
            characterBackgroundImage.DoAlpha(0f, 0.30f, 0f)
                .SetOnFinish(() =>
                {
                    characterBackgroundImage.gameObject.SetActive(false);
                    // Until these finish, the popup stays active, so IsPopupOpen remains true and
                    // Update keeps holding selection on the popup buttons.
                    characterBackgroundImage.color = characterBackgroundDefaultColor;
                });

            // ポップアップを画面下方向に移動して非表示
            characterPopupRect.DoAnchorPosition(Vector2.down * 2500f, 0.30f, 0f)
                .SetEasing(EasingType.SineIn)
                .SetOnFinish(() =>
                {
                    characterPopupRect.gameObject.SetActive(false);
                });
        }
        /// <summary>
        /// Hides both at once with no animation and moves selection to detailButton, else
        /// backButton; only active state is checked here, not interactable.
        /// </summary>
        private void CancelButtonClicked()
        {
            // ボタン音
            GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);

            // Popupを即時に非表示
            if (characterPopupRect != null)
            {
                characterPopupRect.gameObject.SetActive(false);
            }

            if (characterBackgroundImage != null)
            {
                characterBackgroundImage.gameObject.SetActive(false);
            }

            // 選択を詳細ボタンに戻す
            if (EventSystem.current != null)
            {
                if (detailButton != null && detailButton.gameObject.activeInHierarchy)
                {
                    EventSystem.current.SetSelectedGameObject(detailButton.gameObject);
                }
                else if (backButton != null && backButton.gameObject.activeInHierarchy)
                {
                    EventSystem.current.SetSelectedGameObject(backButton.gameObject);
                }
            }

            Debug.Log("CharactersWindowBehavior: CancelButtonClicked → characterPopupRect を即時非表示にしました");
        }
        
        #region PopupSelection

        private bool IsPopupOpen()
        {
            // The popup counts as open exactly while its GameObject is active in the hierarchy,
            // including during the confirm animation.
            return characterPopupRect != null && characterPopupRect.gameObject.activeInHierarchy;
        }

        private void EnforcePopupSelection()
        {
            if (cancelButton == null && confirmButton == null)
            {
                return;
            }

            var current = EventSystem.current.currentSelectedGameObject;
            var cancelGO = cancelButton != null ? cancelButton.gameObject : null;
            var confirmGO = confirmButton != null ? confirmButton.gameObject : null;

            // Selection is left alone if it is already on cancel or confirm; otherwise cancel is
            // preferred, then confirm, each only if active and interactable.
            if (current != cancelGO && current != confirmGO)
            {
                if (cancelGO != null && cancelButton.interactable && cancelButton.gameObject.activeInHierarchy)
                {
                    EventSystem.current.SetSelectedGameObject(cancelGO);
                }
                else if (confirmGO != null && confirmButton.interactable && confirmButton.gameObject.activeInHierarchy)
                {
                    EventSystem.current.SetSelectedGameObject(confirmGO);
                }
            }
        }
        private void FocusSelectedCharacterItem()
        {
            CharactersSave charactersSave = LobbyWindowBehavior.GetCharactersSave();
            if (charactersSave == null)
            {
                return;
            }

            int targetItemIndex;
            if (characterIdToItemIndex.TryGetValue(charactersSave.SelectedCharacterId, out targetItemIndex))
            {
                if (targetItemIndex >= 0 && targetItemIndex < items.Count && items[targetItemIndex] != null)
                {
                    items[targetItemIndex].Select();
                    currentCursorIndex = targetItemIndex;

                    var selectable = items[targetItemIndex].Selectable;
                    GameObject go = selectable != null ? selectable.gameObject : null;
                    if (go != null)
                    {
                        EventSystem.current.SetSelectedGameObject(go);
                    }

                    Debug.Log($"CharactersWindowBehavior: Cancel後に選択キャラ (ID:{charactersSave.SelectedCharacterId}, ItemIndex:{targetItemIndex}) を再選択しました");
                    return;
                }
            }
            else if (items.Count > 0 && items[0] != null)
            {
                items[0].Select();
                currentCursorIndex = 0;
                EventSystem.current.SetSelectedGameObject(items[0].Selectable?.gameObject);
                Debug.Log("CharactersWindowBehavior: Cancel後フォールバックで最初のキャラを選択しました");
            }
        }
        #endregion ポップアップSelection
        #endregion ポップアップ




    }
}
