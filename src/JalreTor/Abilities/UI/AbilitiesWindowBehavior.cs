/*
 * Runs a card panel, shown while gameplay is paused, from which the player picks a new ability or
 * an upgrade to one already owned. Init caches the panel's resting position and hooks events. Each
 * opening then calls SetData to fill pooled cards and Show to pause time, slide the panel in,
 * stagger the card animations and enable input once they finish. Selecting a card applies the
 * ability through StageController.AbilityManager and the save, while reroll and skip draw on one
 * shared budget of uses. Hovering a card spawns a blinking icon and an arrow beside the matching
 * owned-abilities container, and Hide slides the panel out and resumes time in its finish
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalreTor.Input;
using UnityEngine.Events;
using JalreTor.UI;
using JalreTor.Easing;
using JalreTor.Extensions;
using JalreTor.Pool;
using JalreTor.Audio;

namespace JalreTor.Abilities.UI
{
    /// <summary>
    /// Call Init once, then SetData followed by Show for each opening. Show works on the cards that
    /// SetData placed, and Hide removes them again once the panel has slid out.
    /// </summary>
    public class AbilitiesWindowBehavior : MonoBehaviour
    {
        [SerializeField] GameObject levelUpTextObject;
        [SerializeField] GameObject weaponSelectTextObject;

        [SerializeField, Space] RectTransform panelRect;
        /// <summary>
        /// Off-screen resting spot. Being 2000 units up keeps the panel out of view until Show
        /// tweens it back to panelPosition.
        /// </summary>
        Vector2 panelHiddenPosition = Vector2.up * 2000f;
        /// <summary>
        /// The designer-placed open position, captured from panelRect in Init before the panel is
        /// moved to panelHiddenPosition.
        /// </summary>
        Vector2 panelPosition;

        /// <summary>
        /// Only one panel slide runs at a time: Show and Hide stop the previous tween through this
        /// handle before they start a new one.
        /// </summary>
        IEasingCoroutine panelCoroutine;

        [SerializeField] GameObject abilityCardPrefab;
        [SerializeField] RectTransform abilitiesHolder;
        [SerializeField] CharactersDatabase database;

        [Header("Reroll/Skip System")]
        [SerializeField] GameObject rerollSkipContainer;
        [SerializeField] Button rerollButton;
        [SerializeField] Button skipButton;
        [SerializeField] TextMeshProUGUI remainingUsesText;

        [Header("Ability Preview")]
        [SerializeField] Transform activeAbilitiesContainer;
        [SerializeField] Transform passiveAbilitiesContainer;
        [SerializeField] GameObject previewIconPrefab;

        [Header("Preview Position Settings")]
        [Tooltip("プレビューアイコンの表示位置オフセット (X: 右方向, Y: 上方向)")]
        [SerializeField] Vector2 previewOffset = new Vector2(20f, 40f);
        [Tooltip("矢印の位置オフセット (プレビューアイコンからの相対位置)")]
        [SerializeField] Vector2 arrowOffset = new Vector2(-60f, 0f);
        [Tooltip("矢印のサイズとスタイル")]
        [SerializeField] float arrowFontSize = 36f;
        [Tooltip("コンテナの右端を基準にするか（false=固定位置を使用）")]
        [SerializeField] bool useContainerRightEdge = true;
        [Tooltip("固定位置モード時の表示位置")]
        [SerializeField] Vector2 fixedPreviewPosition = Vector2.zero;

        /// <summary>
        /// Created in Init from the card prefab with the argument 3, and destroyed in OnDestroy.
        /// </summary>
        PoolComponent<AbilityCardBehavior> cardsPool;

        AbilitiesSave abilitiesSave;

        /// <summary>
        /// Cards currently parented under abilitiesHolder, in display order. Index 0 is the card
        /// selected first and the top of the navigation chain.
        /// </summary>
        List<AbilityCardBehavior> cards = new List<AbilityCardBehavior>();
        /// <summary>
        /// Copy of the options passed to SetData. Its count sets how many options a reroll
        /// requests, and it is returned again when a reroll gets nothing.
        /// </summary>
        List<AbilityData> currentAbilities;

        /// <summary>
        /// One budget shared by reroll and skip. Each accepted click spends one, and
        /// ResetRerollSkipUses sets it back to 3.
        /// </summary>
        int remainingRerollSkipUses = 3;
        /// <summary>
        /// Chooses which AbilityManager list a reroll draws from: the level-up list when true, the
        /// weapon list when false.
        /// </summary>
        bool isLevelUpMode;
        /// <summary>
        /// Blocks card selection, hovering, reroll and skip while an animation or a choice is in
        /// progress. It is set in Show and on every choice, and cleared once the cards are enabled
        /// or the panel finishes closing.
        /// </summary>
        bool isProcessing = false;

        // アビリティプレビュー用の変数
        GameObject currentPreviewIcon = null;
        /// <summary>
        /// At most one preview icon and one arrow exist at a time, because ClearAbilityPreview
        /// destroys both before a new preview is built.
        /// </summary>
        GameObject currentPreviewArrow = null;
        /// <summary>
        /// Alpha tweens started by BlinkCoroutine, kept so ClearAbilityPreview can stop any that
        /// are still running.
        /// </summary>
        List<IEasingCoroutine> blinkingCoroutines = new List<IEasingCoroutine>();
        /// <summary>
        /// Handles of the BlinkCoroutine runs, stopped and dropped in ClearAbilityPreview.
        /// </summary>
        List<UnityEngine.Coroutine> blinkingManualCoroutines = new List<UnityEngine.Coroutine>();
        /// <summary>
        /// Canvas groups that have been blinked, so their alpha can be set back to 1 when the
        /// preview is cleared.
        /// </summary>
        List<CanvasGroup> blinkingCanvasGroups = new List<CanvasGroup>();

        /// <summary>
        /// Raised at the end of the hide tween, after time has resumed and the window has been
        /// deactivated.
        /// </summary>
        public UnityAction onPanelClosed;
        /// <summary>
        /// Raised at the very start of Hide, before the slide-out begins.
        /// </summary>
        public UnityAction onPanelStartedClosing;

        /// <summary>
        /// Filled by the static selection event or, failing that, by
        /// GetCurrentCharacterDataFallback. It decides which voice plays on Show.
        /// </summary>
        private CharacterData currentCharacterData;

        private CharactersSave charactersSave;
        private CharactersDatabase charactersDatabase;

        /// <summary>
        /// The clip last passed to PlaySound, kept so StopCurrentVoice2 can stop that exact clip.
        /// It is null when nothing is tracked.
        /// </summary>
        AudioClip currentlyPlayingVoice2;
        int currentVoice2SoundId = -1;

        /// <summary>
        /// Must run before SetData or Show, since both rely on the pool, the save and panelPosition
        /// that are set here. It also subscribes to the static
        /// CharacterItemBehavior.OnCharacterSelected event.
        /// </summary>
        public void Init()
        {
            cardsPool = new PoolComponent<AbilityCardBehavior>(abilityCardPrefab, 3);
            abilitiesSave = GameController.SaveManager.GetSave<AbilitiesSave>("Abilities Save");
            
            // キャラクターセーブとデータベースを取得
            charactersSave = GameController.SaveManager.GetSave<CharactersSave>("Characters");
            charactersDatabase = database;

            // The order matters here. The current anchored position is stored as the open position
            // before the panel is moved off-screen; reversing the two lines would make Show slide
            // the panel to the hidden spot.
            panelPosition = panelRect.anchoredPosition;
            panelRect.anchoredPosition = panelHiddenPosition;

            // キャラクター選択のイベントを購読（既存のイベントも保持）
            CharacterItemBehavior.OnCharacterSelected += OnCharacterSelected;

            // リロール・スキップボタンのイベントリスナーを設定
            if (rerollButton != null)
            {
                // This listener is removed in OnDestroy. The static selection subscription is
                // undone there too, since a static event would otherwise keep calling into a
                // destroyed component.
                rerollButton.onClick.AddListener(OnRerollClicked);
            }

            if (skipButton != null)
            {
                skipButton.onClick.AddListener(OnSkipClicked);
            }

            // Every Init starts with the full budget and refreshes the counter text and buttons.
            // The character lookup that follows only fills currentCharacterData if no selection
            // event has done so already.
            ResetRerollSkipUses();
            
            // 初期化時にも現在のキャラクターデータを設定
            InitializeCurrentCharacter();
        }

        /// <summary>
        /// 現在選択されているキャラクターを初期化
        /// </summary>
        private void InitializeCurrentCharacter()
        {
            // 既にイベントで設定されている場合はそれを使用
            if (currentCharacterData == null)
            {
                // イベントで設定されていない場合のみデータベースから取得
                currentCharacterData = GetCurrentCharacterDataFallback();
                // A null result is tolerated here, because PlayCurrentCharacterVoice2 tries the
                // fallback again when the panel is shown.
                if (currentCharacterData != null)
                {
                    Debug.Log($"フォールバック方式でキャラクターを取得: {currentCharacterData.Name}");
                }
                else
                {
                    Debug.LogWarning("フォールバック方式でもキャラクターを取得できませんでした");
                }
            }
        }

        /// <summary>
        /// キャラクター選択時のイベントハンドラー
        /// </summary>
        /// <param name="characterData">選択されたキャラクターデータ</param>
        void OnCharacterSelected(CharacterData characterData)
        {
            // Overwrites any value found by the fallback, so the most recent selection event wins.
            currentCharacterData = characterData;
            Debug.Log($"キャラクター選択イベントで設定: {characterData.Name}");
        }


        /// <summary>
        /// 現在選択されているキャラクターのデータを取得
        /// </summary>
        /// <returns>現在のキャラクターデータ、取得できない場合はnull</returns>
        CharacterData GetCurrentCharacterData()
        {
            if (charactersSave == null || charactersDatabase == null)
            {
                return null;
            }

            // Searches by Id, not by index. It returns the first entry whose Id matches, and null
            // when none does or when the save or database is missing.
            int currentCharacterId = charactersSave.SelectedCharacterId;
            
            // キャラクターIDからキャラクターデータを取得
            for (int i = 0; i < charactersDatabase.CharactersCount; i++)
            {
                CharacterData data = charactersDatabase.GetCharacterData(i);
                if (data.Id == currentCharacterId)
                {
                    return data;
                }
            }
            
            return null;
        }

        /// <summary>
        /// 現在選択されているキャラクターのデータを取得（フォールバック方式）
        /// </summary>
        /// <returns>現在のキャラクターデータ、取得できない場合はnull</returns>
        CharacterData GetCurrentCharacterDataFallback()
        {
            if (charactersSave == null || charactersDatabase == null)
            {
                Debug.LogWarning("CharactersSaveまたはCharactersDatabaseがnullです");
                return null;
            }

            // Unlike GetCurrentCharacterData, this uses the id directly as an index. With
            // SelectedCharacterId 2 and CharactersCount 5 it returns the entry at index 2,
            // whatever that entry's own Id is. An id of 5 or -1 falls outside 0..4 and gives null
            // with a warning.
            int currentCharacterId = charactersSave.SelectedCharacterId;
            Debug.Log($"選択されているキャラクターID: {currentCharacterId}");
            
            // キャラクターIDをインデックスとして直接使用
            if (currentCharacterId >= 0 && currentCharacterId < charactersDatabase.CharactersCount)
            {
                CharacterData result = charactersDatabase.GetCharacterData(currentCharacterId);
                Debug.Log($"データベースから取得したキャラクター: ID={result.Id}, Name={result.Name}");
                return result;
            }
            
            Debug.LogWarning($"選択されたキャラクターID {currentCharacterId} がデータベースの範囲外です（0～{charactersDatabase.CharactersCount - 1}）");
            return null;
        }

        /// <summary>
        /// Replaces the visible cards with one card per entry of abilities. Each card is
        /// initialised with the level stored in the save for its ability type.
        /// </summary>
        public void SetData(List<AbilityData> abilities)
        {
            // Copied, so later changes to the caller's list do not change the count or the
            // fallback used by GetNewAbilityOptions.
            currentAbilities = new List<AbilityData>(abilities);

            // 既存のカードを非アクティブ化してからクリア
            for (int i = cards.Count - 1; i >= 0; i--)
            {
                var card = cards[i];
                // Walks backwards, detaching and deactivating each old card, so abilitiesHolder
                // keeps only the cards added below.
                card.transform.SetParent(null);
                card.gameObject.SetActive(false);
            }
            cards.Clear();

            for (int i = 0; i < abilities.Count; i++)
            {
                // The pool supplies each card. It is reparented, reset locally and moved to the
                // end, so the holder shows the cards in the same order as abilities.
                var cardBehavior = cardsPool.GetEntity();
                cardBehavior.transform.SetParent(abilitiesHolder);
                cardBehavior.transform.ResetLocal();
                cardBehavior.transform.SetAsLastSibling();

                // Gives the card the three callbacks, so clicking, hovering and leaving the card
                // all route back into this window.
                cardBehavior.Init(OnAbilitySelected, OnAbilityHovered, OnAbilityUnhovered);

                // The saved level is passed to the card for display. Whether the ability is
                // actually owned is checked later, in OnAbilitySelected.
                var level = abilitiesSave.GetAbilityLevel(abilities[i].AbilityType);

                cardBehavior.SetData(abilities[i], level);

                cards.Add(cardBehavior);
            }
            
            // 新規作成されたカードは初期状態では無効化
            foreach (var card in cards)
            {
                // Cards stay non-interactable until EnableCardsAfterDelay or
                // EnableCardsAfterReroll runs, so a click during the entry animation cannot pick
                // an ability.
                card.Selectable.interactable = false;
            }
            
            // While isProcessing is true, as it is during a reroll, this keeps reroll and skip
            // disabled and only refreshes the counter.
            UpdateRerollSkipUI();
        }

        /// <summary>
        /// isLevelUp switches the heading text and decides which list a later reroll draws from.
        /// </summary>
        public void Show(bool isLevelUp)
        {

            if (JoystickBehavior.Instance != null)
                JoystickBehavior.Instance.ForceHide(true);

            // Blocks hovering and selection until the delayed enable coroutine clears it.
            isProcessing = true;

            // Pauses gameplay. Every tween and wait on this panel uses unscaled or realtime
            // timing, so the UI keeps moving while time is stopped. Hide's finish callback sets
            // timeScale back to 1.
            Time.timeScale = 0;
            isLevelUpMode = isLevelUp;

            gameObject.SetActive(true);

            levelUpTextObject.SetActive(isLevelUp);
            weaponSelectTextObject.SetActive(!isLevelUp);

            if (rerollSkipContainer != null)
            {
                rerollSkipContainer.SetActive(true);
            }

            if (previewIconPrefab != null)
            {
                // Instantiate copies the source's active state, so the preview source is turned on
                // here and turned off again in Hide.
                previewIconPrefab.SetActive(true);
            }

            panelCoroutine.StopIfExists();
            // Slides in over 0.3 seconds with a sine ease-out. Unscaled time is required because
            // timeScale is now 0.
            panelCoroutine = panelRect.DoAnchorPosition(panelPosition, 0.3f)
                .SetEasing(EasingType.SineOut)
                .SetUnscaledTime(true);

            for (int i = 0; i < cards.Count; i++)
            {
                // Staggers the card entries. With three cards the delays are 0.15, 0.25 and 0.35
                // seconds.
                cards[i].Show(i * 0.1f + 0.15f);
            }

            // カードアニメーション完了後に選択可能にする
            // 最後のカードのアニメーション開始時間 + アニメーション時間 + 少し余裕時間
            float lastCardStartTime = cards.Count > 0 ? (cards.Count - 1) * 0.1f + 0.15f : 0f;
            // With three cards lastCardStartTime is 2 * 0.1 + 0.15 = 0.35, so the cards become
            // selectable after 0.45 real seconds. With no cards the wait is 0.1.
            StartCoroutine(EnableCardsAfterDelay(lastCardStartTime + 0.1f));

            PlayCurrentCharacterVoice2();

            // Subscribed on each Show and removed in Hide and OnDisable, so the handler is only
            // live while the panel is open.
            GameController.InputManager.onInputChanged += OnInputChanged;
        }

        /// <summary>
        /// 現在選択されているキャラクターのVoice2系サウンドを再生
        /// </summary>
        void PlayCurrentCharacterVoice2()
        {
            // A second try at the fallback lookup, using whatever SelectedCharacterId holds at the
            // moment the panel opens.
            if (currentCharacterData == null)
            {
                Debug.LogWarning("currentCharacterDataがnullです。フォールバック方式を試行します。");
                // フォールバック方式で取得を試行
                currentCharacterData = GetCurrentCharacterDataFallback();
            }

            // それでも取得できない場合は終了
            if (currentCharacterData == null)
            {
                Debug.LogError("キャラクターデータを取得できませんでした。Voice2を再生できません。");
                return;
            }

            Debug.Log($"キャラクターデータ取得成功: {currentCharacterData.Name}");

            // Voice2とVoice2_2の両方をリストに追加
            List<AudioClip> availableVoices = new List<AudioClip>();
            
            // Each voice slot is optional, and only the assigned slots take part in the random
            // pick.
            if (currentCharacterData.Voice2 != null)
            {
                availableVoices.Add(currentCharacterData.Voice2);
            }
            
            if (currentCharacterData.Voice2_2 != null)
            {
                availableVoices.Add(currentCharacterData.Voice2_2);
            }
            
            // Voice2もVoice2_2も設定されていない場合は再生しない
            if (availableVoices.Count == 0)
            {
                return;
            }

            // Exceptions from the audio path are logged and swallowed, so a playback error does
            // not abort Show.
            try
            {
                if (GameController.AudioManager == null)
                {
                    Debug.LogError("GameController.AudioManagerがnullです。");
                    return;
                }

                // 既存のVoice2系サウンドを停止
                StopCurrentVoice2();

                // ランダムで選択（Voice2が設定されていない場合はVoice2_2を、その逆も同様）
                AudioClip selectedVoice = availableVoices[Random.Range(0, availableVoices.Count)];
                
                // 新しいサウンドを再生
                currentlyPlayingVoice2 = selectedVoice;
                // The clip is recorded before it is played, so StopCurrentVoice2 can stop it on
                // the next Show, in OnDisable or in OnDestroy. The pick above uses the integer
                // form of Random.Range, whose upper bound is excluded: with both clips present the
                // index is 0 or 1, and with one clip it is always 0.
                GameController.AudioManager.PlaySound(selectedVoice, 0.3f, 1f);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Voice2再生中にエラーが発生しました: {e.Message}");
            }
        }


        /// <summary>
        /// 現在再生中のVoice2系サウンドを停止
        /// </summary>
        void StopCurrentVoice2()
        {
            // Show, OnDisable and OnDestroy can all reach this method. After a previous stop
            // nothing is tracked, so repeated calls return here.
            if (currentlyPlayingVoice2 == null)
            {
                Debug.Log("停止するVoice2系サウンドはありません");
                return;
            }
            
            try
            {
                // StopSound(AudioClip)メソッドで停止
                if (GameController.AudioManager != null)
                {
                    GameController.AudioManager.StopSound(currentlyPlayingVoice2);
                    Debug.Log($"Voice2系サウンドを停止: {currentlyPlayingVoice2.name}");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"Voice2系サウンドの停止中にエラー: {e.Message}");
            }
            finally
            {
                // 常に参照をクリア
                currentlyPlayingVoice2 = null;
                // The finally block clears the tracking even when StopSound throws or AudioManager
                // is null, so the same clip is not stopped a second time.
                currentVoice2SoundId = -1;
            }
        }

        public void Hide()
        {

            // Listeners hear about the close at once, while onPanelClosed waits for the slide-out
            // to finish.
            onPanelStartedClosing?.Invoke();

            if (JoystickBehavior.Instance != null)
                JoystickBehavior.Instance.ForceHide(false);

            // プレビューアイコンを削除
            ClearAbilityPreview();

            // The preview and its blinking have just been torn down. The source object is switched
            // off again to match Show.
            if (previewIconPrefab != null)
            {
                previewIconPrefab.SetActive(false);
            }

            panelCoroutine.StopIfExists();
            // Slides out over 0.3 seconds with a sine ease-in on unscaled time. The rest of the
            // teardown waits for this tween to finish.
            panelCoroutine = panelRect.DoAnchorPosition(panelHiddenPosition, 0.3f)
                .SetEasing(EasingType.SineIn)
                .SetUnscaledTime(true)
                .SetOnFinish(() =>
                {
                    // Time resumes only after the panel is fully off-screen. isProcessing stays
                    // true until then, so no input reaches the cards in between.
                    Time.timeScale = 1f;
                    isProcessing = false;

                    // 既存のカードを非アクティブ化
                    for (int i = cards.Count - 1; i >= 0; i--)
                    {
                        var card = cards[i];
                        card.transform.SetParent(null);
                        card.gameObject.SetActive(false);
                    }
                    cards.Clear();

                    // Deactivating the window triggers OnDisable, which stops the voice, clears
                    // the preview and sets the joystick state. onPanelClosed runs after that.
                    gameObject.SetActive(false);
                    onPanelClosed?.Invoke();
                });
                
            // Runs at once rather than in the finish callback, so input changes during the
            // slide-out no longer reselect cards.
            GameController.InputManager.onInputChanged -= OnInputChanged;
        }

        void SetupNavigation()
        {
            // Deferred one frame through EasingManager.DoNextFrame. The window may have closed or
            // lost its cards in between, which is why the guards below run again inside the
            // callback.
            EasingManager.DoNextFrame(() =>
            {
                if (cards == null || cards.Count == 0)
                {
                    Debug.LogWarning("SetupNavigation: カードが存在しません");
                    return;
                }

                if (!gameObject.activeInHierarchy)
                {
                    Debug.LogWarning("SetupNavigation: ウィンドウが非アクティブです");
                    return;
                }

                // スキルカードのナビゲーション設定
                for (int i = 0; i < cards.Count; i++)
                {
                    if (cards[i] == null || cards[i].Selectable == null)
                    {
                        Debug.LogWarning($"SetupNavigation: カード {i} が無効です");
                        continue;
                    }

                    // Explicit navigation links the cards as a vertical list: up goes to the
                    // previous card and down to the next, with nothing beyond either end unless it
                    // is set below.
                    var navigation = new Navigation();
                    navigation.mode = Navigation.Mode.Explicit;

                    if (i != 0 && cards[i - 1] != null && cards[i - 1].Selectable != null)
                    {
                        navigation.selectOnUp = cards[i - 1].Selectable;
                    }

                    if (i != cards.Count - 1 && cards[i + 1] != null && cards[i + 1].Selectable != null)
                    {
                        navigation.selectOnDown = cards[i + 1].Selectable;
                    }

                    // 最後のスキルカードからリロールボタンへのナビゲーション
                    if (i == cards.Count - 1 && rerollButton != null && rerollButton.interactable)
                    {
                        // Down from the last card leads to reroll only while reroll is
                        // interactable. Both callers run UpdateRerollSkipUI first, so this
                        // reflects the current remaining uses.
                        navigation.selectOnDown = rerollButton;
                    }

                    cards[i].Selectable.navigation = navigation;
                }

                // リロール・スキップボタンのナビゲーション設定
                if (rerollButton != null && skipButton != null && cards.Count > 0)
                {
                    var lastCard = cards[cards.Count - 1];
                    if (lastCard != null && lastCard.Selectable != null)
                    {
                        // Reroll and skip sit side by side below the cards. Both go up to the last
                        // card, and left and right move between the two buttons.
                        var rerollNav = new Navigation();
                        rerollNav.mode = Navigation.Mode.Explicit;
                        rerollNav.selectOnUp = lastCard.Selectable;
                        rerollNav.selectOnRight = skipButton;
                        rerollButton.navigation = rerollNav;

                        var skipNav = new Navigation();
                        skipNav.mode = Navigation.Mode.Explicit;
                        skipNav.selectOnUp = lastCard.Selectable;
                        skipNav.selectOnLeft = rerollButton;
                        skipButton.navigation = skipNav;
                    }
                }

                // 最初のカードを選択状態にする
                if (cards.Count > 0 && cards[0] != null && cards[0].gameObject != null)
                {
                    // The first card is selected on every setup, including the setup that follows
                    // a reroll.
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(cards[0].gameObject);
                }
            });
        }

        void OnInputChanged(InputType prevInput, InputType inputType)
        {

            // Acts only when the previous input was the on-screen joystick, that is, when
            // switching away from it. The first card is then selected so button or key navigation
            // has a starting point, and its preview is shown.
            if (prevInput == InputType.UIJoystick)
            {
                // 処理中やウィンドウが非アクティブな場合は何もしない
                if (isProcessing)
                {
                    Debug.Log("処理中のため入力変更時の操作をスキップします");
                    return;
                }

                if (cards == null || cards.Count == 0)
                {
                    Debug.Log("カードが存在しないため入力変更時の操作をスキップします");
                    return;
                }

                if (!gameObject.activeInHierarchy)
                {
                    Debug.Log("ウィンドウが非アクティブのため入力変更時の操作をスキップします");
                    return;
                }

                if (cards[0] != null && cards[0].gameObject != null)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(cards[0].gameObject);
                    
                    // 初期プレビューを表示
                    if (cards[0].Data != null)
                    {
                        OnAbilityHovered(cards[0].Data);
                    }
                }
                else
                {
                    Debug.LogWarning("最初のカードが無効です");
                }
            }

        }

        void OnAbilitySelected(AbilityData ability)
        {
            // Ignores repeated clicks. The flag stays set until Hide's finish callback clears it.
            if (isProcessing) return;

            isProcessing = true;
            DisableAllCards();

            // プレビューを削除
            ClearAbilityPreview();

            // An owned ability is upgraded: its saved level rises by one unless it is an endgame
            // ability, and is then clamped to 0..LevelsCount-1. With LevelsCount 4, a saved 1
            // becomes 2, and a saved 3 becomes 4 and is clamped back to 3. An endgame ability at
            // level 2 stays at 2 and is applied again.
            if (StageController.AbilityManager.IsAbilityAquired(ability.AbilityType))
            {
                var abilityLevel = abilitiesSave.GetAbilityLevel(ability.AbilityType);
                if (!ability.IsEndgameAbility)
                {
                    abilityLevel++;
                }

                if (abilityLevel < 0)
                    abilityLevel = 0;

                if (abilityLevel >= ability.LevelsCount)
                    abilityLevel = ability.LevelsCount - 1;


                // The save is written before Upgrade, so the stored level and the applied level
                // are the same value.
                abilitiesSave.SetAbilityLevel(ability.AbilityType, abilityLevel);
                ability.Upgrade(abilityLevel);
            }
            else
            {
                // A new ability is added at level 0, and this method writes nothing to the save in
                // that case.
                StageController.AbilityManager.AddAbility(ability, 0);
            }

            Hide();
        }

        void DisableAllCards()
        {


            // Also disables reroll and skip whatever uses remain. Only UpdateRerollSkipUI turns
            // those buttons back on.
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].Selectable.interactable = false;
            }

            if (rerollButton != null)
            {
                rerollButton.interactable = false;
            }

            if (skipButton != null)
            {
                skipButton.interactable = false;
            }

        }

        void OnAbilityHovered(AbilityData ability)
        {
            
            if (isProcessing)
            {
                Debug.Log("処理中のためプレビュー操作をスキップします");
                return;
            }
            
            // 既存のプレビューを削除
            ClearAbilityPreview();

            // The old preview is cleared before this null check, so hovering a card with no data
            // still removes it.
            if (ability == null)
                return;
                
            // プレビューアイコンを表示
            ShowAbilityPreviewIcon(ability);
        }

        /// <summary>
        /// The preview comes back when another card is hovered, or when
        /// CheckAndShowPreviewForCurrentSelection finds a selected card.
        /// </summary>
        void OnAbilityUnhovered()
        {
            // プレビューを削除
            ClearAbilityPreview();
        }

        /// <summary>
        /// アビリティプレビューアイコンを表示
        /// </summary>
        /// <param name="ability">表示するアビリティデータ</param>
        void ShowAbilityPreviewIcon(AbilityData ability)
        {
            
            // Active abilities are previewed beside activeAbilitiesContainer, and all others
            // beside passiveAbilitiesContainer.
            Transform targetContainer = ability.IsActiveAbility ? activeAbilitiesContainer : passiveAbilitiesContainer;
            
            if (targetContainer == null || previewIconPrefab == null)
            {
                Debug.LogWarning($"プレビュー表示に必要な要素が不足しています。Container: {targetContainer}, Prefab: {previewIconPrefab}");
                return;
            }
            
            Debug.Log($"プレビュー表示開始: {ability.Title}, IsActive: {ability.IsActiveAbility}, Container: {targetContainer.name}");
            
            // プレビューアイコンを生成（コンテナの親に生成して矢印と一緒にする）
            Transform parent = targetContainer.parent;
            if (parent == null)
            {
                Debug.LogWarning("コンテナに親がありません。コンテナ自体を親として使用します。");
                parent = targetContainer;
            }
            
            // The icon is made a sibling of the container, not its child. That keeps the
            // container's anchors and anchoredPosition in the same parent space the icon is placed
            // in, and the arrow later joins the same parent.
            currentPreviewIcon = Instantiate(previewIconPrefab, parent);
            // Four strategies are tried in turn, stopping at the first that succeeds: an
            // AbilityPreviewIcon component, an Image on the root, the first Image on a descendant,
            // then a direct child named Icon, Image or AbilityIcon.
            bool iconSet = false;
            
            // まずAbilityPreviewIconコンポーネントを試す
            var previewComponent = currentPreviewIcon.GetComponent<AbilityPreviewIcon>();
            if (previewComponent != null)
            {
                previewComponent.SetIcon(ability.Icon, ability.IsActiveAbility);
                iconSet = true;
                Debug.Log("AbilityPreviewIconコンポーネントでアイコンを設定しました");
            }
            
            // AbilityPreviewIconが見つからない場合は直接アイコンを設定
            if (!iconSet)
            {
                var directImage = currentPreviewIcon.GetComponent<Image>();
                // The root Image is only used when the ability has an icon. A null icon drops
                // through to the descendant search.
                if (directImage != null && ability.Icon != null)
                {
                    directImage.sprite = ability.Icon;
                    directImage.color = Color.white;
                    iconSet = true;
                    Debug.Log($"直接Imageコンポーネントでアイコンを設定しました: {ability.Icon.name}");
                }
                else
                {
                    Debug.LogWarning($"Imageコンポーネントまたはアイコンが見つかりません。Image: {directImage}, Icon: {ability.Icon}");
                }
            }
            
            // それでも設定できない場合は子要素から探す
            if (!iconSet)
            {
                var allImages = currentPreviewIcon.GetComponentsInChildren<Image>();
                Debug.Log($"子要素のImage数: {allImages.Length}");
                
                foreach (var img in allImages)
                {
                    // GetComponentsInChildren also returns the root's own Image, which is skipped
                    // here. The first descendant Image takes the sprite even when ability.Icon is
                    // null.
                    if (img.gameObject != currentPreviewIcon)
                    {
                        img.sprite = ability.Icon;
                        img.color = Color.white;
                        iconSet = true;
                        Debug.Log($"子要素のImageコンポーネントでアイコンを設定しました: {img.gameObject.name}");
                        break;
                    }
                }
            }
            
            // 最終手段: 名前から推測してアイコンを取得
            if (!iconSet)
            {
                // The ?? chain tries the three names in order and keeps the first direct child
                // found.
                var iconTransform = currentPreviewIcon.transform.Find("Icon") ?? 
                                  currentPreviewIcon.transform.Find("Image") ?? 
                                  currentPreviewIcon.transform.Find("AbilityIcon");
                                  
                if (iconTransform != null)
                {
                    var iconImage = iconTransform.GetComponent<Image>();
                    if (iconImage != null)
                    {
                        iconImage.sprite = ability.Icon;
                        iconImage.color = Color.white;
                        iconSet = true;
                        Debug.Log($"名前検索でアイコンを設定しました: {iconTransform.name}");
                    }
                }
            }
            
            // Even when no icon could be set, the object is still positioned, given an arrow and
            // blinked below.
            if (!iconSet)
            {
                Debug.LogError($"アイコンを設定できませんでした。プレハブ構造を確認してください: {currentPreviewIcon.name}");
                Debug.LogError($"アビリティアイコン: {(ability.Icon != null ? ability.Icon.name : "null")}");
                
                // プレハブの内容をデバッグ出力
                DebugPrefabStructure(currentPreviewIcon);
            }
            
            // プレビューアイコンの位置を設定（コンテナ右端を基準に配置）
            SetPreviewIconPosition(currentPreviewIcon, targetContainer);
            
            // 矢印を作成
            CreatePreviewArrow(currentPreviewIcon, targetContainer);
            
            // 点滅アニメーションを開始
            StartBlinkingAnimation(currentPreviewIcon);
        }

        /// <summary>
        /// プレハブの構造をデバッグ出力
        /// </summary>
        void DebugPrefabStructure(GameObject obj, int depth = 0)
        {
            // Indents two spaces per depth level and visits descendants depth-first. A root with
            // one child that holds one grandchild logs three lines, indented 0, 2 and 4 spaces.
            string indent = new string(' ', depth * 2);
            var components = obj.GetComponents<Component>();
            string componentList = string.Join(", ", System.Array.ConvertAll(components, c => c.GetType().Name));
            
            Debug.Log($"{indent}{obj.name} - Components: [{componentList}]");
            
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                DebugPrefabStructure(obj.transform.GetChild(i).gameObject, depth + 1);
            }
        }

        /// <summary>
        /// プレビューアイコンの位置を設定（コンテナ右端を基準に設定）
        /// </summary>
        /// <param name="previewIcon">プレビューアイコンのGameObject</param>
        /// <param name="targetContainer">ターゲットコンテナ</param>
        void SetPreviewIconPosition(GameObject previewIcon, Transform targetContainer)
        {
            // Both objects need a RectTransform. Otherwise the icon is left wherever Instantiate
            // put it.
            RectTransform previewRect = previewIcon.GetComponent<RectTransform>();
            RectTransform containerRect = targetContainer.GetComponent<RectTransform>();
            
            if (previewRect == null || containerRect == null)
            {
                Debug.LogWarning("RectTransformが見つかりません");
                return;
            }
            
            Debug.Log($"[配置開始] コンテナ: {targetContainer.name}");
            Debug.Log($"[配置開始] コンテナ位置: {containerRect.anchoredPosition}");
            Debug.Log($"[配置開始] コンテナサイズ: {containerRect.sizeDelta}");
            Debug.Log($"[配置開始] コンテナアンカー: min={containerRect.anchorMin}, max={containerRect.anchorMax}");
            
            // プレビューアイコンのサイズを90x90に設定
            previewRect.sizeDelta = new Vector2(90f, 90f);
            
            // The icon is forced to 90 by 90 with a centred pivot, so its anchoredPosition refers
            // to its centre.
            previewRect.pivot = new Vector2(0.5f, 0.5f);
            
            if (useContainerRightEdge)
            {
                // コンテナの右端を基準に配置
                previewRect.anchorMin = containerRect.anchorMin;
                // Copying the container's anchors lets the container's anchoredPosition serve as
                // the reference point for the icon.
                previewRect.anchorMax = containerRect.anchorMax;
                
                Vector2 containerPos = containerRect.anchoredPosition;
                Vector2 containerSize = containerRect.sizeDelta;
                
                // コンテナの右端 = コンテナ位置X + (コンテナ幅 / 2)
                float containerRightEdge = containerPos.x + (containerSize.x * 0.5f);
                
                // プレビューアイコンをコンテナの右端にオフセットを加えて配置
                Vector2 finalPosition = new Vector2(
                    containerRightEdge + previewOffset.x,
                    containerPos.y + previewOffset.y
                );
                
                // The edge adds half of the container's sizeDelta width, which matches its right
                // edge when the container's pivot is centred horizontally. For example, a
                // container at (100, -50) with size (200, 90) gives an edge of 200, and the
                // default offset (20, 40) places the icon centre at (220, -10).
                previewRect.anchoredPosition = finalPosition;
                
                Debug.Log($"[配置完了] コンテナ右端: {containerRightEdge}");
                Debug.Log($"[配置完了] プレビュー最終位置: {finalPosition}");
                Debug.Log($"[配置完了] オフセット: {previewOffset}");
            }
            else
            {
                // 固定位置を使用（デバッグやテスト用）
                previewRect.anchorMin = new Vector2(0f, 1f);
                // Fixed mode anchors the icon to the parent's top-left corner, whatever the
                // container's anchors are.
                previewRect.anchorMax = new Vector2(0f, 1f);
                previewRect.anchoredPosition = fixedPreviewPosition;
                
                Debug.Log($"[配置完了] 固定位置: {fixedPreviewPosition}");
            }
            
            // プレビューアイコンを最前面に配置
            previewRect.SetAsLastSibling();
        }

        /// <summary>
        /// プレビュー矢印を作成
        /// </summary>
        /// <param name="previewIcon">プレビューアイコンのGameObject</param>
        /// <param name="targetContainer">ターゲットコンテナ</param>
        void CreatePreviewArrow(GameObject previewIcon, Transform targetContainer)
        {
            if (previewIcon == null)
                return;

            // 矢印用のGameObjectを作成
            currentPreviewArrow = new GameObject("PreviewArrow");
            // Parented like the icon, so the copied anchors and the offset are measured in the
            // same space.
            currentPreviewArrow.transform.SetParent(previewIcon.transform.parent);
            
            // RectTransformを追加して位置を設定
            RectTransform arrowRect = currentPreviewArrow.AddComponent<RectTransform>();
            
            // TextMeshProUGUIコンポーネントを追加（矢印記号用）
            TextMeshProUGUI arrowText = currentPreviewArrow.AddComponent<TextMeshProUGUI>();
            // The arrow points left, back toward the container. Its size comes from arrowFontSize,
            // and unlike the icon it does not blink.
            arrowText.text = "←"; // 左向き矢印
            arrowText.fontSize = arrowFontSize;
            arrowText.color = Color.white;
            arrowText.alignment = TextAlignmentOptions.Center;
            arrowText.fontStyle = FontStyles.Bold;
            
            // プレビューアイコンの位置に基づいて表示位置を設定
            RectTransform previewRect = previewIcon.GetComponent<RectTransform>();
            // If the icon has no RectTransform, the arrow keeps its default layout under the
            // parent.
            if (previewRect != null)
            {
                // プレビューアイコンと同じアンカーを使用
                arrowRect.anchorMin = previewRect.anchorMin;
                arrowRect.anchorMax = previewRect.anchorMax;
                arrowRect.pivot = new Vector2(0.5f, 0.5f);
                arrowRect.sizeDelta = new Vector2(40f, 40f);
                
                // プレビューアイコンの位置に配置してから、矢印オフセット分移動
                Vector2 baseArrowPosition = previewRect.anchoredPosition;
                // Continuing the example, an icon at (220, -10) with the default arrowOffset (-60,
                // 0) puts the arrow at (160, -10).
                Vector2 finalArrowPosition = baseArrowPosition + arrowOffset;
                arrowRect.anchoredPosition = finalArrowPosition;
                
                Debug.Log($"[矢印作成] 矢印位置: {finalArrowPosition}, オフセット: {arrowOffset}");
            }
            
            // 矢印を最前面に配置
            arrowRect.SetAsLastSibling();
        }

        /// <summary>
        /// コンテナ内の最右端のスキル位置を取得（プレビューアイコン以外の要素を対象）
        /// </summary>
        /// <param name="container">対象のコンテナ</param>
        /// <returns>最右端の位置</returns>
        Vector2 GetRightmostSkillPosition(Transform container)
        {
            // Starting from float.MinValue lets the first qualifying child always win the
            // comparison.
            Vector2 rightmostPos = Vector2.zero;
            float maxXPosition = float.MinValue;
            bool foundSkill = false;
            
            Debug.Log($"=== スキル検索開始: {container.name}, 子要素数: {container.childCount} ===");
            
            for (int i = 0; i < container.childCount; i++)
            {
                Transform child = container.GetChild(i);
                RectTransform childRect = child.GetComponent<RectTransform>();
                
                Debug.Log($"子要素 {i}: {child.name}, Active: {child.gameObject.activeInHierarchy}");
                
                if (childRect != null)
                {
                    // プレビューアイコンは除外
                    if (child.gameObject == currentPreviewIcon)
                    {
                        Debug.Log($"  -> プレビューアイコンのためスキップ");
                        continue;
                    }
                    
                    // スキルアイコンと判断する条件を緩和
                    bool isSkillIcon = false;
                    
                    // 1. Imageコンポーネントがあり、spriteが設定されている
                    var image = child.GetComponent<Image>();
                    // A child counts as a skill icon if any one of four checks passes: an Image
                    // with a sprite, the AbilityIcon tag, an AbilityUIComponent, or a lower-cased
                    // name containing ability, skill, icon or indicator.
                    if (image != null && image.sprite != null)
                    {
                        isSkillIcon = true;
                        Debug.Log($"  -> スプライト付きImageを発見");
                    }
                    
                    // 2. "AbilityIcon"タグが設定されている（安全にチェック）
                    try
                    {
                        // CompareTag throws UnityException when the tag is not defined in the
                        // project. That case is caught and treated as untagged.
                        if (child.CompareTag("AbilityIcon"))
                        {
                            isSkillIcon = true;
                            Debug.Log($"  -> AbilityIconタグを発見");
                        }
                    }
                    catch (UnityException)
                    {
                        // タグが定義されていない場合は無視
                    }
                    
                    // 3. AbilityUIComponentがある
                    if (child.GetComponent<AbilityUIComponent>() != null)
                    {
                        isSkillIcon = true;
                        Debug.Log($"  -> AbilityUIComponentを発見");
                    }
                    
                    // 4. 名前にパターンを含む
                    string name = child.name.ToLower();
                    if (name.Contains("ability") || name.Contains("skill") || 
                        name.Contains("icon") || name.Contains("indicator"))
                    {
                        isSkillIcon = true;
                        Debug.Log($"  -> 名前パターンでスキルアイコンと判定");
                    }
                    
                    if (isSkillIcon)
                    {
                        Vector2 skillPos = childRect.anchoredPosition;
                        Debug.Log($"  -> スキルアイコン位置: {skillPos}");
                        
                        // 最右端（X座標が最大）の位置を記録
                        if (skillPos.x > maxXPosition)
                        {
                            // Because the test is strictly greater, the earlier child wins a tie.
                            // With qualifying children at x = 0, 90 and 180 the result is the one
                            // at 180. Inactive children count as well, since activeInHierarchy is
                            // only logged.
                            maxXPosition = skillPos.x;
                            rightmostPos = skillPos;
                            foundSkill = true;
                            Debug.Log($"  -> 新しい最右端位置を更新: {rightmostPos}");
                        }
                    }
                }
            }
            
            // スキルが見つからない場合はデフォルト位置を返す
            if (!foundSkill)
            {
                // Returned when no child qualifies, including when the container is empty.
                rightmostPos = new Vector2(-45f, -45f); // デフォルトの開始位置
                Debug.LogWarning($"スキルが見つかりませんでした。開始位置を使用: {rightmostPos}");
            }
            
            Debug.Log($"=== 最終的な最右端位置: {rightmostPos} ===");
            return rightmostPos;
        }

        /// <summary>
        /// 点滅アニメーションを開始
        /// </summary>
        /// <param name="target">点滅対象のGameObject</param>
        void StartBlinkingAnimation(GameObject target)
        {
            if (target == null)
                return;

            // CanvasGroupを取得または追加
            var canvasGroup = target.GetComponent<CanvasGroup>();
            // Alpha is driven through a CanvasGroup so the whole icon hierarchy fades together.
            // One is added if the prefab has none.
            if (canvasGroup == null)
            {
                canvasGroup = target.AddComponent<CanvasGroup>();
            }

            // アルファ値を制御する点滅コルーチンを開始
            blinkingCanvasGroups.Add(canvasGroup);
            // Both the canvas group and the coroutine handle are recorded so ClearAbilityPreview
            // can stop the blinking and restore the alpha.
            var blinkingCoroutine = StartCoroutine(BlinkCoroutine(canvasGroup));
            blinkingManualCoroutines.Add(blinkingCoroutine);
        }

        /// <summary>
        /// 点滅アニメーションのコルーチン
        /// </summary>
        IEnumerator BlinkCoroutine(CanvasGroup canvasGroup)
        {
            if (canvasGroup == null)
                yield break;

            // 最初に少し待機してデフォルトのスキル表示状態を見せる
            canvasGroup.alpha = 1f;
            // Holds full opacity for 0.5 real seconds before the first fade.
            yield return new WaitForSecondsRealtime(0.5f);

            // Unity's overloaded null check becomes true once the canvas group is destroyed, which
            // ends the loop. ClearAbilityPreview normally stops this coroutine earlier.
            while (canvasGroup != null)
            {
                // フェードアウト (1.0 → 0.3)
                var fadeOut = canvasGroup.DoAlpha(0.3f, 0.6f, 0f)
                    .SetEasing(EasingType.SineInOut)
                    .SetUnscaledTime(true);
                // One cycle lasts 1.2 seconds: 0.6 seconds down to alpha 0.3, then 0.6 seconds
                // back up to 1, each with a sine in-out ease on unscaled time. Every tween is
                // added here, so the list grows by two per cycle until the preview is cleared.
                blinkingCoroutines.Add(fadeOut);
                
                yield return new WaitForSecondsRealtime(0.6f);
                // Checked again after the wait, because the icon may have been destroyed in the
                // meantime.
                if (canvasGroup == null) break;

                // フェードイン (0.3 → 1.0)
                var fadeIn = canvasGroup.DoAlpha(1f, 0.6f, 0f)
                    .SetEasing(EasingType.SineInOut)
                    .SetUnscaledTime(true);
                blinkingCoroutines.Add(fadeIn);
                
                yield return new WaitForSecondsRealtime(0.6f);
            }
        }

        /// <summary>
        /// アビリティプレビューアイコンを削除
        /// </summary>
        void ClearAbilityPreview()
        {
            // プレビューアイコンを削除
            if (currentPreviewIcon != null)
            {
                Debug.Log("プレビューアイコンを削除");
                // Destroy takes effect at the end of the frame, but the field is nulled at once so
                // a following ShowAbilityPreviewIcon starts fresh.
                Destroy(currentPreviewIcon);
                currentPreviewIcon = null;
            }
            
            // プレビュー矢印を削除
            if (currentPreviewArrow != null)
            {
                Debug.Log("プレビュー矢印を削除");
                Destroy(currentPreviewArrow);
                currentPreviewArrow = null;
            }

            // 実行中の点滅アニメーションを停止
            foreach (var coroutine in blinkingCoroutines)
            {
                // The tweens are stopped first, then the coroutines that spawn them, and both
                // lists are emptied.
                coroutine.StopIfExists();
            }
            blinkingCoroutines.Clear();

            // 手動点滅コルーチンを停止
            foreach (var coroutine in blinkingManualCoroutines)
            {
                if (coroutine != null)
                    StopCoroutine(coroutine);
            }
            blinkingManualCoroutines.Clear();
            
            // 点滅させたスキル要素のアルファ値をリセット
            ResetCanvasGroupAlpha();
        }

        /// <summary>
        /// キャンバスグループのアルファ値をリセット
        /// </summary>
        void ResetCanvasGroupAlpha()
        {
            // 点滅させたCanvasGroupだけアルファ値をリセット
            foreach (var canvasGroup in blinkingCanvasGroups)
            {
                // Only groups that are still dimmed are touched. The list is emptied afterwards
                // either way.
                if (canvasGroup != null && canvasGroup.alpha < 1f)
                {
                    canvasGroup.alpha = 1f;
                }
            }
            blinkingCanvasGroups.Clear();
        }

        /// <summary>
        /// ボタンが選択された時の処理 - プレビューを消去
        /// </summary>
        void OnButtonSelected()
        {
            Debug.Log("ボタンが選択されました - プレビューを消去");
            // Hides the preview while a non-card button holds the selection.
            ClearAbilityPreview();
        }

        /// <summary>
        /// ボタンが選択解除された時の処理 - プレビューを再表示
        /// </summary>
        void OnButtonDeselected()
        {
            // 処理中はプレビューを再表示しない
            if (isProcessing)
            {
                // Nothing is restored while a choice or animation is in progress.
                Debug.Log("処理中のためプレビュー復帰をスキップします");
                return;
            }
            
            Debug.Log("ボタンの選択が解除されました");
            
            // 現在選択中のカードをチェックしてプレビューを再表示
            CheckAndShowPreviewForCurrentSelection();
        }

        /// <summary>
        /// 現在選択中のカードをチェックしてプレビューを表示
        /// </summary>
        void CheckAndShowPreviewForCurrentSelection()
        {
            // 処理中はプレビューを再表示しない
            if (isProcessing)
            {
                Debug.Log("処理中のためプレビュー確認をスキップします");
                return;
            }
            
            // カードが存在しない場合は処理しない
            if (cards == null || cards.Count == 0)
            {
                Debug.Log("カードが存在しないためプレビュー確認をスキップします");
                return;
            }
            
            // ウィンドウが非アクティブの場合は処理しない
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("ウィンドウが非アクティブのためプレビュー確認をスキップします");
                return;
            }
            
            // 現在選択されているオブジェクトを確認
            var currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            
            // Matches the EventSystem's selected object against each card's GameObject. When the
            // selection is reroll, skip or nothing at all, no preview is shown.
            if (currentSelected != null)
            {
                // カードコンポーネントを探して、対応するAbilityDataを取得
                for (int i = 0; i < cards.Count; i++)
                {
                    if (cards[i] != null && cards[i].gameObject == currentSelected)
                    {
                        Debug.Log($"アビリティカード {i} が選択されています - プレビューを表示");
                        if (cards[i].Data != null)
                        {
                            OnAbilityHovered(cards[i].Data);
                        }
                        return;
                    }
                }
            }
            
            // カードが選択されていない場合は何もしない
        }

        /// <summary>
        /// デバッグ用: プレビューオフセットを動的に設定
        /// </summary>
        /// <param name="offset">新しいオフセット</param>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetPreviewOffset(Vector2 offset)
        {
            // Because of Conditional("UNITY_EDITOR"), calls to these debug helpers are dropped
            // unless that symbol is defined, so they have no effect outside the editor.
            previewOffset = offset;
            Debug.Log($"プレビューオフセットを設定: {previewOffset}");
        }
        
        /// <summary>
        /// デバッグ用: 固定位置モードに切り替え
        /// </summary>
        /// <param name="position">固定位置</param>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetFixedPreviewPosition(Vector2 position)
        {
            // Takes effect on the next preview shown, because SetPreviewIconPosition reads these
            // fields only when a preview is built.
            useContainerRightEdge = false;
            fixedPreviewPosition = position;
            Debug.Log($"固定位置モードに切り替え: {fixedPreviewPosition}");
        }
        
        /// <summary>
        /// デバッグ用: コンテナ基準モードに切り替え
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetContainerBasedMode()
        {
            useContainerRightEdge = true;
            Debug.Log("コンテナ基準モードに切り替え");
        }
        
        /// <summary>
        /// デバッグ用: 現在の設定を出力
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void ShowCurrentPreviewSettings()
        {
            Debug.Log("=== プレビュー設定 ===");
            Debug.Log($"コンテナ基準モード: {useContainerRightEdge}");
            Debug.Log($"オフセット: {previewOffset}");
            Debug.Log($"固定位置: {fixedPreviewPosition}");
            Debug.Log("==================");
        }

        /// <summary>
        /// リロールボタンがクリックされた時の処理
        /// </summary>
        void OnRerollClicked()
        {
            // Refused when the budget is spent or another action is in progress.
            if (remainingRerollSkipUses <= 0 || isProcessing)
                return;

            // プレビューを削除
            ClearAbilityPreview();

            // Input is locked before the new cards are built, so SetData's call to
            // UpdateRerollSkipUI keeps both buttons off until EnableCardsAfterReroll runs.
            isProcessing = true;
            DisableAllCards();

            // サウンドを再生
            GameController.AudioManager.PlaySound(AudioManager.RELOAD_HASH);

            // A use is spent before the options are fetched, including when GetNewAbilityOptions
            // falls back to a copy of the current ones.
            remainingRerollSkipUses--;

            // 新しい能力候補を取得してパネルを更新
            var newAbilities = GetNewAbilityOptions();
            if (newAbilities != null && newAbilities.Count > 0)
            {
                // Time is still paused here, so the cards' Show calls and the realtime wait below
                // run with timeScale at 0. With three cards the delay is the same 0.45 seconds as
                // on first opening.
                SetData(newAbilities);
                
                // カードアニメーションを開始
                for (int i = 0; i < cards.Count; i++)
                {
                    cards[i].Show(i * 0.1f + 0.15f);
                }

                // カードアニメーション完了後に選択可能にする
                float lastCardStartTime = cards.Count > 0 ? (cards.Count - 1) * 0.1f + 0.15f : 0f;
                StartCoroutine(EnableCardsAfterReroll(lastCardStartTime + 0.1f));
            }
            else
            {
                // Only reached when currentAbilities is itself empty, because GetNewAbilityOptions
                // otherwise returns at least a copy of it.
                isProcessing = false;
                UpdateRerollSkipUI();
                // 新しい候補が取得できなかった場合はリロールボタンを選択
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(rerollButton.gameObject);
            }
        }

        /// <summary>
        /// 指定時間後にカードを選択可能にするコルーチン
        /// </summary>
        /// <param name="delay">遅延時間（秒）</param>
        System.Collections.IEnumerator EnableCardsAfterDelay(float delay)
        {
            // Uses a realtime wait, because Show set timeScale to 0 and a scaled wait would not
            // finish while time is paused.
            yield return new WaitForSecondsRealtime(delay);
            
            // ウィンドウがまだアクティブな場合のみ実行
            if (!gameObject.activeInHierarchy)
            {
                // If the window was deactivated during the wait, nothing is re-enabled.
                Debug.Log("ウィンドウが非アクティブのため処理を中断します");
                yield break;
            }
            
            // Cleared before the cards are enabled, so OnAbilityHovered does not reject the
            // first-card preview below.
            isProcessing = false;
            
            // 各カードのSelectableを有効化する前にnullチェック
        
            if (cards == null || cards.Count == 0)
            {
                Debug.LogWarning("カードが存在しないため有効化処理をスキップします");
                yield break;
            }
            
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i] != null && cards[i].Selectable != null)
                {
                    cards[i].Selectable.interactable = true;
                }
            }
            
            // The buttons are refreshed before SetupNavigation, which only links the last card
            // down to reroll when reroll is already interactable.
            UpdateRerollSkipUI();
            SetupNavigation();
            
            // 最初のカードにプレビューを表示
            if (cards.Count > 0 && cards[0] != null && cards[0].Data != null)
            {
                Debug.Log("初期プレビューを表示します");
                // Shows the first card's preview without selecting it. SetupNavigation's deferred
                // call selects that card on the next frame.
                OnAbilityHovered(cards[0].Data);
            }
        }

        /// <summary>
        /// リロール後にカードを選択可能にするコルーチン
        /// </summary>
        /// <param name="delay">遅延時間（秒）</param>
        System.Collections.IEnumerator EnableCardsAfterReroll(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            
            // ウィンドウがまだアクティブな場合のみ実行
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("ウィンドウが非アクティブのため処理を中断します");
                yield break;
            }
            
            isProcessing = false;
            
            // 各カードのSelectableを有効化する前にnullチェック
            if (cards == null || cards.Count == 0)
            {
                Debug.LogWarning("カードが存在しないため有効化処理をスキップします");
                yield break;
            }
            
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i] != null && cards[i].Selectable != null)
                {
                    cards[i].Selectable.interactable = true;
                }
            }
            
            UpdateRerollSkipUI();
            SetupNavigation();
            
            // 最初のカードを選択状態にしてプレビューを表示
            if (cards.Count > 0 && cards[0] != null && cards[0].gameObject != null)
            {
                // Unlike on first opening, the first card is selected immediately here, and again
                // by SetupNavigation's deferred call.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(cards[0].gameObject);
                if (cards[0].Data != null)
                {
                    Debug.Log("リロール後の初期プレビューを表示します");
                    OnAbilityHovered(cards[0].Data);
                }
            }
        }

        /// <summary>
        /// スキップボタンがクリックされた時の処理
        /// </summary>
        void OnSkipClicked()
        {
            if (remainingRerollSkipUses <= 0 || isProcessing)
                return;

            // プレビューを削除
            ClearAbilityPreview();

            isProcessing = true;
            DisableAllCards();

            // サウンドを再生
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);

            // Skip costs a use just like a reroll. Hide then closes the panel without adding or
            // upgrading any ability.
            remainingRerollSkipUses--;

            // パネルアニメーションのみ実行し、能力は追加しない
            Hide();
        }

        /// <summary>
        /// リロール/スキップUIを更新
        /// </summary>
        void UpdateRerollSkipUI()
        {
            if (remainingUsesText != null)
            {
                // The counter shows the remaining shared uses.
                remainingUsesText.text = $"残り: {remainingRerollSkipUses}";
            }

            // The buttons are enabled only when uses remain and no action is in progress. At 0
            // uses they stay off until ResetRerollSkipUses is called.
            bool isInteractable = remainingRerollSkipUses > 0 && !isProcessing;

            if (rerollButton != null)
            {
                rerollButton.interactable = isInteractable;
            }

            if (skipButton != null)
            {
                skipButton.interactable = isInteractable;
            }
        }

        /// <summary>
        /// リロール/スキップの使用回数をリセット
        /// </summary>
        public void ResetRerollSkipUses()
        {
            // Refills the shared budget to 3 and refreshes the counter and buttons straight away.
            remainingRerollSkipUses = 3;
            UpdateRerollSkipUI();
        }

        /// <summary>
        /// 新しい能力候補を取得（現在の候補と異なる可能性があるもの）
        /// </summary>
        /// <returns>新しい能力リスト</returns>
        List<AbilityData> GetNewAbilityOptions()
        {
            Debug.Log("リロール実行中... モード: " + (isLevelUpMode ? "レベルアップ" : "武器選択"));
            
            List<AbilityData> newAbilities = null;
            
            if (isLevelUpMode)
            {
                // Requests as many options as the current set holds, so currentAbilities must
                // already have been set by SetData.
                newAbilities = StageController.AbilityManager.GetRandomLevelUpAbilities(currentAbilities.Count);
            }
            else
            {
                newAbilities = StageController.AbilityManager.GetRandomWeaponAbilities(currentAbilities.Count);
            }
            
            // 新たに取得できなかった場合は現在の候補を返す（最低限の候補を保証）
            if (newAbilities == null || newAbilities.Count == 0)
            {
                Debug.LogWarning("新しいアビリティが取得できませんでした。現在の候補を維持します。");
                return new List<AbilityData>(currentAbilities);
            }
            
            return newAbilities;
        }

        /// <summary>
        /// アビリティウィンドウが無効化された時の処理
        /// </summary>
        void OnDisable()
        {
            // Voice2系サウンドを停止
            StopCurrentVoice2();
            
            // 入力変更イベントの購読を解除
            if (GameController.InputManager != null)
            {
                // OnDisable also runs at the end of Hide's finish callback, so this cleanup covers
                // a normal close as well as an outside deactivation.
                GameController.InputManager.onInputChanged -= OnInputChanged;
            }

            // プレビューをクリア
            ClearAbilityPreview();

            // 処理中フラグをリセット
            isProcessing = false;
            
            // JoystickBehaviorの表示状態を適切に管理
            if (JoystickBehavior.Instance != null)
            {
                var inputManager = GameController.InputManager;
                // UIJoystickが有効かつ現在のアクティブ入力の場合のみ再表示
                if (inputManager != null && 
                    inputManager.ActiveInput == InputType.UIJoystick && 
                    inputManager.Joystick != null)
                {
                    // The joystick is enabled and shown only when it is the active input and
                    // InputManager has one. Otherwise it is disabled and hidden.
                    JoystickBehavior.Instance.Enable();
                    JoystickBehavior.Instance.Show();
                }
                else
                {
                    // 条件を満たさない場合は確実に非表示にする
                    JoystickBehavior.Instance.Disable();
                    JoystickBehavior.Instance.Hide();
                }
            }

            Debug.Log("AbilitiesWindow が無効化されました");
        }

        /// <summary>
        /// アビリティウィンドウが有効化された時の処理
        /// </summary>
        void OnEnable()
        {
            Debug.Log("AbilitiesWindow が有効化されました");
        }

        void OnDestroy()
        {
            // Voice2系サウンドを停止
            StopCurrentVoice2();

            // The pool is destroyed on teardown. The static selection subscription and the button
            // listeners are removed after the preview is cleared.
            cardsPool.Destroy();

            // プレビューをクリア
            ClearAbilityPreview();

            // キャラクター選択イベントの購読を解除
            CharacterItemBehavior.OnCharacterSelected -= OnCharacterSelected;

            if (rerollButton != null)
            {
                rerollButton.onClick.RemoveListener(OnRerollClicked);
            }

            if (skipButton != null)
            {
                skipButton.onClick.RemoveListener(OnSkipClicked);
            }
        }
    }
}
