/*
 * Runs a settings panel. Its sound, music and vibration toggles are bound to AudioManager and
 * VibrationManager. Back can be triggered by the back button, a right mouse click or the UI Back
 * input action, and an exit button loads the "TS" scene. A cheat button opens CheatWindow and
 * reselects itself when that window closes. Init must be called to hook up back and exit, while
 * Open and Close show or hide the object and add or remove the input subscriptions.
 */
using JalreTor.Audio;
using JalreTor.Easing;
using JalreTor.Input;
using JalreTor.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace JalreTor.UI
{
    public class SettingsWindowBehavior : MonoBehaviour
    {
        #region Input Reference
        [SerializeField] ToggleBehavior soundToggle;
        [SerializeField] ToggleBehavior musicToggle;
        [SerializeField] ToggleBehavior vibrationToggle;

        [Space]
        [SerializeField] Button backButton;
        [SerializeField] Button exitButton;
        [SerializeField] Button eventButton;
        [SerializeField] TMP_InputField eventInputField;
        [SerializeField] TMP_Dropdown eventActor;
        [SerializeField] TMP_Dropdown eventNo;

        [Header("Cheat System")]
        [SerializeField] Button cheatButton;
        [SerializeField] CheatWindow cheatWindow;

        CharactersSave charactersSave;
        #endregion

        // Start will be called before the first frame update within the scene (after Awake)
        void Start()
        {
            // Toggle setup waits one frame. Inside InitToggles the onChanged handlers are attached
            // after the SetToggle calls, so the initial states come from the managers before any
            // write-back handler exists.
            EasingManager.DoNextFrame().SetOnFinish(InitToggles);
            SetupCheatButton();
        }

        // Update is called once per frame
        void Update()
        {
            // Acts as a back click while this object is active in the hierarchy. The Mouse.current
            // check covers devices with no mouse.
            if (gameObject.activeInHierarchy && Mouse.current != null && Mouse.current.rightButton.wasPressedThisFrame)
            {
                // Don't trigger back button while the event input field has focus.
                if (eventInputField != null && eventInputField.isFocused) return;
                backButton.onClick?.Invoke();
            }
        }

        void InitToggles()
        {
            // Any nonzero volume shows as on. Turning a toggle on stores 1 and off stores 0, so a
            // volume of 0.4 becomes 1 after an off-and-on cycle.
            soundToggle.SetToggle(GameController.AudioManager.SoundVolume != 0);
            musicToggle.SetToggle(GameController.AudioManager.MusicVolume != 0);
            vibrationToggle.SetToggle(GameController.VibrationManager.IsVibrationEnabled);

            soundToggle.onChanged += (bool soundEnabled) =>
            {
                GameController.AudioManager.SoundVolume = soundEnabled ? 1 : 0;
            };
            musicToggle.onChanged += (bool musicEnabled) =>
            {
                GameController.AudioManager.MusicVolume = musicEnabled ? 1 : 0;
            };
            vibrationToggle.onChanged += (bool vibrationEnabled) =>
            {
                GameController.VibrationManager.IsVibrationEnabled = vibrationEnabled;
            };
        }

        void SetupCheatButton()
        {
            if (cheatButton != null)
            {
                cheatButton.gameObject.SetActive(true);
                cheatButton.onClick.AddListener(OpenCheatWindow);
            }
        }

        void OpenCheatWindow()
        {
            if (cheatWindow != null)
            {
                cheatWindow.OpenCheatWindow(OnCheatWindowClosed);
            }
        }

        /// <summary>
        /// The cheat button is selected only if it is still active in the hierarchy. Selection is
        /// deferred one frame via EasingManager.
        /// </summary>
        void OnCheatWindowClosed()
        {
            // この Settings ウィンドウがアクティブであれば、次フレームで Select
            if (cheatButton != null && cheatButton.gameObject.activeInHierarchy)
            {
                EasingManager.DoNextFrame(() =>
                {
                    cheatButton.Select();
                });
            }
        }


        /// <summary>
        /// Each call adds another back and exit listener, so calling Init twice makes one click run
        /// each handler twice. The event field, both dropdowns and the event button start hidden.
        /// </summary>
        public void Init(UnityAction onBackButtonClicked)
        {
            backButton.onClick.AddListener(onBackButtonClicked);
            if (exitButton != null) exitButton.onClick.AddListener(OnExitButtonClicked);

            // Hide the event input/dropdowns at startup
            if (eventInputField != null) eventInputField.gameObject.SetActive(false);
            if (eventActor != null) eventActor.gameObject.SetActive(false);
            if (eventNo != null) eventNo.gameObject.SetActive(false);

            // Hide the event button as well
            if (eventButton != null) eventButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Setting navigation to None keeps arrow keys and the joystick from moving focus out of
        /// the field. MultiLineNewline makes Enter insert a newline instead of ending the edit.
        /// </summary>
        void SetupInputField()
        {
            var navigation = eventInputField.navigation;
            navigation.mode = Navigation.Mode.None;
            eventInputField.navigation = navigation;

            eventInputField.lineType = TMP_InputField.LineType.MultiLineNewline;

            eventInputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        }

        void OnInputFieldEndEdit(string value)
        {
            StartCoroutine(RefocusInputField());
        }
            
        /// <summary>
        /// Waits one frame so the reselect and activation happen after the end-edit has finished.
        /// This is skipped if the field was hidden or destroyed in the meantime.
        /// </summary>
        IEnumerator RefocusInputField()
        {
            yield return null;  // 1フレーム待つ

            if (eventInputField != null && eventInputField.gameObject.activeInHierarchy)
            {
                eventInputField.Select();
                eventInputField.ActivateInputField();
            }
        }

        public void Open()
        {
            gameObject.SetActive(true);

            // The sound toggle is selected and Back is subscribed only on the next frame, so a
            // Back press in the frame Open runs is not handled. onInputChanged is subscribed
            // immediately.
            EasingManager.DoNextFrame(() =>
            {
                soundToggle.Select();
                GameController.InputManager.InputAsset.UI.Back.performed += OnBackInputClicked;
            });
            GameController.InputManager.onInputChanged += OnInputChanged;
        }

        public void Close()
        {
            gameObject.SetActive(false);

            // Removing a handler that was never added is a no-op for C# events, so Close is
            // harmless to call before the deferred subscription.
            GameController.InputManager.InputAsset.UI.Back.performed -= OnBackInputClicked;
            GameController.InputManager.onInputChanged -= OnInputChanged;

            if (eventInputField != null) eventInputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        }

        void OnBackInputClicked(InputAction.CallbackContext context)
        {
            // Uses the same focus rule as the right-click path in Update.
            if (eventInputField != null && eventInputField.isFocused) return;
            backButton.onClick?.Invoke();
        }

        void OnInputChanged(InputType prevInput, InputType inputType)
        {
            // Switching away from joystick input reselects the sound toggle on the next frame,
            // unless the input field has focus.
            if (prevInput == InputType.UIJoystick)
            {
                if (eventInputField == null || !eventInputField.isFocused) EasingManager.DoNextFrame(soundToggle.Select);
            }
        }

        void OnExitButtonClicked()
        {
            // Does nothing when the "TS" scene does not exist. Game_end is set to true here,
            // whereas the event path sets it to false.
            if (!SVR_Event.DoesSceneExist("TS")) return;
            GameState.Game_end = true;

            SceneManager.LoadScene("TS");
        }

        void OnEventButtonClicked()
        {
            if (!SVR_Event.DoesSceneExist("TS")) return;
            GameState.Game_end = false;

            if (eventNo != null)
            {
                // Dropdown values 0, 1 and 2 give events 1, 2 and 9 whatever the actor. For higher
                // values, (actor+1)*10 is added: actor 1 with n 3 gives 20+1=21, and actor 0 with
                // n 6 gives 10+7=17.
                int n = eventNo.value;
                int actor = eventActor.value;
                int def_c = 0, mug_c = 0;

                def_c = (actor + 1) * 10;
                if (n == 0)
                {
                    def_c = 0;
                    mug_c = 1;
                }
                else if (n == 1)
                {
                    def_c = 0;
                    mug_c = 2;
                }
                else if (n == 2)
                {
                    def_c = 0;
                    mug_c = 9;
                }
                else if (5 <= n)
                {
                    mug_c = n + 1;
                }
                else if (3 <= n)
                {
                    mug_c = n - 2;
                }
                GameState.Event_no = def_c + mug_c;
            }
            else
            {
                // Falls back to event 1 when there is no event-number dropdown.
                GameState.Event_no = 1;
            }
            SVR_Event.EventStartCore(GameState.Event_no, true);

        }

        private void OnDestroy()
        {
            // Only the cheat listener is removed here. The back and exit listeners added by Init
            // remain.
            if (cheatButton != null)
            {
                cheatButton.onClick.RemoveListener(OpenCheatWindow);
            }
        }
    }
}
