/*
 * Runs a debug cheat panel. At Start it labels its controls, wires the toggles and buttons to
 * handlers, and then hides the panel until OpenCheatWindow shows it. The two toggles read and
 * write the ForceStageComplete and ForceSuicide flags on CheatManager.Instance and are kept
 * mutually exclusive. The buttons add money, unlock every stage and rebuild the lobby stage view,
 * reset all cheats, or close the panel. OpenCheatWindow stores a caller's callback, which
 * CloseCheatWindow runs once and then clears.
 */
using JalreTor.Audio;
using JalreTor.Input;
using JalreTor.Save;
using JalreTor.UI;
using JalreTor.Upgrades;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using JalreTor;

namespace JalreTor.UI
{
    public class CheatWindow : MonoBehaviour
    {
        /// <summary>
        /// Supplies StagesCount, which the unlock button writes as the new maximum reached stage.
        /// </summary>
        [SerializeField] StagesDatabase stagesDatabase;

        [Header("UI References")]
        [SerializeField] GameObject cheatWindowPanel;
        [SerializeField] Toggle forceCompleteToggle;
        [SerializeField] Toggle forceSuicideToggle;
        [SerializeField] Button closeButton;
        [SerializeField] Button resetButton;
        /// <summary>
        /// Computed once from the literal when the class is initialised, then passed to PlaySound
        /// alongside the AudioManager hash constants when money is added.
        /// </summary>
        static readonly int COIN_PICK_UP_HASH = "Coin Pick Up".GetHashCode();

        [Header("Money Cheat UI")]
        [SerializeField] Button addMoneyButton;

        [Header("ステージ全開放ボタン")]
        [SerializeField] Button openStageButton;

        [Header("Labels")]
        [SerializeField] TextMeshProUGUI forceCompleteLabel;
        [SerializeField] TextMeshProUGUI forceSuicideLabel;

        // Close 時に外部へ渡すコールバック
        private UnityAction onCheatWindowClosed;

        /// <summary>
        /// Fetched again from the save manager on every unlock click, so this field only holds the
        /// most recent fetch.
        /// </summary>
        StageSave stageSave;


        /// <summary>
        /// Labels and listeners are set up before the panel is hidden, so they are ready the first
        /// time OpenCheatWindow activates the panel.
        /// </summary>
        void Start()
        {
            SetupUI();
            SetupEventListeners();
            cheatWindowPanel.SetActive(false);
        }

        /// <summary>
        /// The null checks let any label or the money button be left unassigned in the Inspector.
        /// The money button's caption is written to the first TextMeshProUGUI found among its
        /// children.
        /// </summary>
        void SetupUI()
        {
            // Setup labels
            if (forceCompleteLabel != null)
            {
                forceCompleteLabel.text = "強制クリア";
            }
            
            if (forceSuicideLabel != null)
            {
                forceSuicideLabel.text = "強制敗北";
            }

            // Setup Add Money button text
            if (addMoneyButton != null)
            {
                var buttonText = addMoneyButton.GetComponentInChildren<TextMeshProUGUI>();
                if (buttonText != null)
                {
                    buttonText.text = "ゴールド追加";
                }
            }
        }


        /// <summary>
        /// Each listener is attached only when its reference is assigned, so unassigned controls
        /// are skipped silently.
        /// </summary>
        void SetupEventListeners()
        {
            if (forceCompleteToggle != null)
            {
                forceCompleteToggle.onValueChanged.AddListener(OnForceCompleteToggled);
            }
            
            if (forceSuicideToggle != null)
            {
                forceSuicideToggle.onValueChanged.AddListener(OnForceSuicideToggled);
            }

            if (closeButton != null)
            {
                closeButton.onClick.AddListener(CloseCheatWindow);
            }

            if (resetButton != null)
            {
                resetButton.onClick.AddListener(ResetAllCheats);
            }

            if (addMoneyButton != null)
            {
                addMoneyButton.onClick.AddListener(OnAddMoneyButtonClicked);
            }

            if (openStageButton != null)
            {
                openStageButton.onClick.AddListener(OnOpenStageButtonClicked);
            }
        }

        /// <summary>
        /// The toggles are refreshed from CheatManager on every open, so flags changed elsewhere
        /// show correctly. Opening again before closing replaces the stored callback, and calling
        /// with no argument clears it.
        /// </summary>
        public void OpenCheatWindow(UnityAction onClosed = null)
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            cheatWindowPanel.SetActive(true);
            UpdateToggleStates();

            onCheatWindowClosed = onClosed;
        }

        public void CloseCheatWindow()
        {
            // The panel is hidden first, then the callback runs. The callback is then nulled so
            // that a second Close does not run it again.
            GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);
            cheatWindowPanel.SetActive(false);

            // 親へコールバック
            onCheatWindowClosed?.Invoke();
            onCheatWindowClosed = null;
        }

        /// <summary>
        /// If CheatManager.Instance is null, the toggle still flips on screen but no flag is
        /// written.
        /// </summary>
        void OnForceCompleteToggled(bool isOn)
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.ForceStageComplete = isOn;
                
                // Mutual exclusion: disable suicide if complete is enabled
                if (isOn && forceSuicideToggle != null && forceSuicideToggle.isOn)
                {
                    forceSuicideToggle.isOn = false;
                }
            }
        }

        void OnForceSuicideToggled(bool isOn)
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.ForceSuicide = isOn;
                
                // Mutual exclusion: disable complete if suicide is enabled
                if (isOn && forceCompleteToggle != null && forceCompleteToggle.isOn)
                {
                    forceCompleteToggle.isOn = false;
                }
            }
        }

        void OnAddMoneyButtonClicked()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            // Both the click and the coin sounds play even when CheatManager is missing. The
            // amount added is decided entirely by AddMoney.
            GameController.AudioManager.PlaySound(COIN_PICK_UP_HASH);
            
            if (CheatManager.Instance != null)
            {
                Debug.Log("CheatWindow: Add Money button clicked!");
                CheatManager.Instance.AddMoney();
            }
            else
            {
                Debug.LogError("CheatWindow: CheatManager.Instance is NULL!");
            }
        }

        void OnOpenStageButtonClicked()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            // Setting the maximum reached stage to the database count marks every stage as
            // reached; for example, with 12 stages the value written is 12. The lobby is then
            // rebuilt around the currently selected stage so the unlocked stages appear at once.
            stageSave = GameController.SaveManager.GetSave<StageSave>("Stage");
            stageSave.SetMaxReachedStageId(stagesDatabase.StagesCount);


            //ステージ画面を作る
            if (LobbyWindowBehavior.Instance != null)
            {
                LobbyWindowBehavior.Instance.InitStage(stageSave.SelectedStageId);
                Debug.Log($"CheatWindow: LobbyWindowBehavior.InitStage called with stageId: {stageSave.SelectedStageId}");
            }
            else
            {
                Debug.LogWarning("CheatWindow: LobbyWindowBehavior.Instance is null!");
            }
            
        }

        void ResetAllCheats()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            if (CheatManager.Instance != null)
            {
                CheatManager.Instance.ResetAllCheats();
                // Assigning isOn to a different value raises onValueChanged, so the toggle
                // handlers run and write the freshly reset values back to CheatManager.
                UpdateToggleStates();
            }
        }

        /// <summary>
        /// Shared by OpenCheatWindow and the reset button. It does nothing while
        /// CheatManager.Instance is null.
        /// </summary>
        void UpdateToggleStates()
        {
            if (CheatManager.Instance != null)
            {
                if (forceCompleteToggle != null)
                {
                    forceCompleteToggle.isOn = CheatManager.Instance.ForceStageComplete;
                }
                
                if (forceSuicideToggle != null)
                {
                    forceSuicideToggle.isOn = CheatManager.Instance.ForceSuicide;
                }
            }
        }

        /// <summary>
        /// Listeners are removed so that controls outliving this component do not call into it. The
        /// pending close callback is dropped without being run.
        /// </summary>
        private void OnDestroy()
        {
            // Remove event listeners
            if (forceCompleteToggle != null)
            {
                forceCompleteToggle.onValueChanged.RemoveListener(OnForceCompleteToggled);
            }
            
            if (forceSuicideToggle != null)
            {
                forceSuicideToggle.onValueChanged.RemoveListener(OnForceSuicideToggled);
            }

            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(CloseCheatWindow);
            }

            if (resetButton != null)
            {
                resetButton.onClick.RemoveListener(ResetAllCheats);
            }

            if (addMoneyButton != null)
            {
                addMoneyButton.onClick.RemoveListener(OnAddMoneyButtonClicked);
            }


            // Clear action
            onCheatWindowClosed = null;
        }
    }
}
