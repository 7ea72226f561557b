/*
 * Drives the lobby screen from two save slots. The characters slot is cached in a static field
 * that the character items share. The stage slot is fetched fresh each time it is read. Start
 * wires the two windows and their buttons, lays out the stage buttons and shows the selected
 * character. Closing a window plays the cancel sound, refreshes what it affects and moves focus
 * back to its button a frame later. Awake and the reset methods drop the static cache, so the next
 * read fetches the slot from the current SaveManager.
 */
using JalreTor.Audio;
using JalreTor.Easing;
using JalreTor.Save;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalreTor.UI
{
    /// <summary>
    /// The lobby: shows the selected character and the reached stages, and opens the Characters and
    /// Settings windows. Each window's back closes it and returns the selection to the lobby button
    /// that opened it.
    /// </summary>
    public class LobbyWindowBehavior : MonoBehaviour
    {
        [SerializeField] CharactersDatabase charactersDatabase;

        [Header("Windows")]
        [SerializeField] CharactersWindowBehavior charactersWindow;
        [SerializeField] SettingsWindowBehavior settingsWindow;
        [SerializeField] Button charactersButton;
        [SerializeField] Button settingsButton;

        [Header("Selected Character")]
        [SerializeField] Image characterImage;      // キャラクター画像
        [SerializeField] Image characterNameImage;  // キャラクター名画像
        [SerializeField] TMP_Text characterNameText;
        [SerializeField] GameObject characterEventButton; // キャラクターイベントボタン群

        [Header("Stages")]
        [SerializeField] Button[] stageButtons = new Button[0]; // ステージごとのボタン（到達済みのみ押せる）
        [SerializeField] TMP_Text stageText;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only while it still points to this lobby, so a
        /// newer lobby that has already taken the place is not cleared.
        /// </summary>
        public static LobbyWindowBehavior Instance { get; private set; }

        // 全ウィンドウで共有するキャラクターセーブ
        static CharactersSave charactersSave;

        /// <summary>
        /// Fetches the "Characters" slot lazily. It returns null while GameController.SaveManager
        /// is null and tries again on every later call until one exists.
        /// </summary>
        public static CharactersSave GetCharactersSave()
        {
            if (charactersSave == null && GameController.SaveManager != null)
            {
                charactersSave = GameController.SaveManager.GetSave<CharactersSave>("Characters");
            }
            return charactersSave;
        }

        /// <summary>
        /// Drops the cache and fetches again at once, so the cache holds the slot of the current
        /// SaveManager before this returns.
        /// </summary>
        public static void ForceRefreshCharactersSave()
        {
            charactersSave = null;
            GetCharactersSave();
        }

        public static void ResetCharactersSave()
        {
            charactersSave = null;
        }

        /// <summary>
        /// After the save file is deleted, drops the cache and, when a lobby exists, redraws the
        /// selected character and the event button from the freshly fetched slot.
        /// </summary>
        public static void ManualResetAfterDeleteSave()
        {
            ResetCharactersSave();

            if (Instance != null)
            {
                Instance.OnCharacterSelected();
            }
        }

        void Awake()
        {
            Instance = this;
            // A new scene reads the save of the current SaveManager.
            ResetCharactersSave();
        }

        void Start()
        {
            // Each window gets its back handler here, before its button is wired to open it.
            charactersWindow.Init(OnCharactersWindowClosed);
            settingsWindow.Init(OnSettingsWindowClosed);

            charactersButton.onClick.AddListener(OpenCharactersWindow);
            settingsButton.onClick.AddListener(OpenSettingsWindow);

            InitStage(GameController.SaveManager.GetSave<StageSave>("Stage").SelectedStageId);
            OnCharacterSelected();

            EasingManager.DoNextFrame(charactersButton.Select);
        }

        void OpenCharactersWindow()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            charactersWindow.Open();
        }

        void OnCharactersWindowClosed()
        {
            GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);
            charactersWindow.Close();
            // Redraws the selected character, because the window may have changed the selection
            // and the owned state.
            OnCharacterSelected();

            EasingManager.DoNextFrame(charactersButton.Select);
        }

        void OpenSettingsWindow()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            settingsWindow.Open();
        }

        void OnSettingsWindowClosed()
        {
            GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);
            settingsWindow.Close();

            EasingManager.DoNextFrame(settingsButton.Select);
        }

        /// <summary>
        /// 選択中のキャラクターを表示し、購入済みならイベントボタンを表示する
        /// </summary>
        public void OnCharacterSelected()
        {
            UpdateSelectedCharacterDisplay();

            var save = GetCharactersSave();
            // The event button shows only when the selected id is in the owned list. Without a
            // save it is hidden.
            UpdateCharacterEventButtonVisibility(save != null && save.HasCharacterBeenBought(save.SelectedCharacterId));
        }

        public void UpdateSelectedCharacterDisplay()
        {
            var save = GetCharactersSave();
            if (save == null || charactersDatabase == null)
            {
                Debug.LogWarning("LobbyWindowBehavior: charactersSave または charactersDatabase が null です");
                return;
            }

            // An id the database has no entry for leaves the previous image and name in place.
            var characterData = charactersDatabase.GetCharacterData(save.SelectedCharacterId);
            if (characterData == null)
            {
                return;
            }

            if (characterImage != null) characterImage.sprite = characterData.ImageCharacter;
            if (characterNameImage != null) characterNameImage.sprite = characterData.ImageName;
            if (characterNameText != null) characterNameText.text = characterData.Name;
        }

        public void UpdateCharacterEventButtonVisibility(bool isVisible)
        {
            if (characterEventButton != null)
            {
                characterEventButton.SetActive(isVisible);
            }
        }

        /// <summary>
        /// ステージ表示を作る: 到達済みのステージのボタンだけ押せるようにする
        /// </summary>
        public void InitStage(int stageId)
        {
            var stageSave = GameController.SaveManager.GetSave<StageSave>("Stage");

            for (int i = 0; i < stageButtons.Length; i++)
            {
                // Buttons are indexed by stage id. With MaxReachedStageId 2, buttons 0, 1 and 2
                // can be clicked and any later ones cannot.
                stageButtons[i].interactable = i <= stageSave.MaxReachedStageId;
            }

            if (stageText != null)
            {
                // Shown one-based, so stage id 0 reads "Stage 1".
                stageText.text = $"Stage {stageId + 1}";
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
