/*
 * Gates event buttons on a per-character unlock record kept in PlayerPrefs, and starts those
 * events by loading a scene. A button's event number becomes a stored key: 10 and 11 map to 2 and
 * 3, and any other number maps to (selected character + 1) * 10 + number, so character 1 with
 * event 4 uses "UnlockedEvent_24". UpdateButtonState reads that key to show a New icon and,
 * depending on the lock options, to enable and dim the button. The static EventStart methods
 * compute the same key and skip already unlocked events unless told not to; EventStartCore then
 * records the unlock, loads the scene and refreshes every button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JalreTor.UI;
using System.IO;
using JalreTor;


public class SVR_Event : MonoBehaviour
{
    [Header("イベント設定")]
    [SerializeField] private int eventNo;
    /// <summary>
    /// When true, ExecuteEvent and ExecuteEventWithCustomNumber start the event even if it is
    /// already unlocked.
    /// </summary>
    [SerializeField] private bool noCheck;

    [Header("ボタン設定")]
    [SerializeField] private Button targetButton;

    [Header("ボタンコントロールオプション")]
    [SerializeField] private bool disableButtonWhenLocked = true; // ロック時にボタンを無効化するかどうか

    [Header("Newアイコン設定")]
    [SerializeField] private GameObject newIconObject; // Newアイコンの画像オブジェクト

    [SerializeField] private bool alwaysInteractable = false; // 常にボタンを有効にするかどうか

    [Header("見た目設定")]
    [SerializeField] private float disabledAlpha = 0.5f; // 無効時の透明度
    [SerializeField] private Color disabledColor = Color.gray; // 無効時の色（カスタム色を使用する場合）
    [SerializeField] private bool useCustomDisabledColor = false; // カスタム色を使用するかどうか

    // 元の見た目情報を保存
    private Image buttonImage;
    private Text buttonText;
    private Color originalImageColor;
    private Color originalTextColor;
    /// <summary>
    /// Set once the original colours are captured, so a later capture cannot record the dimmed
    /// colours as the originals.
    /// </summary>
    private bool colorsStored = false;

    void Start()
    {
        // ボタンが設定されていない場合は自動取得
        if (targetButton == null)
        {
            targetButton = GetComponent<Button>();
        }

        if (targetButton != null)
        {
            StoreOriginalColors();
            targetButton.onClick.AddListener(ExecuteEvent);
            UpdateButtonState();
        }
        else
        {
            Debug.LogWarning("Button component not found on " + gameObject.name);
        }
    }

    // オブジェクトがアクティブになった時にも状態をチェック
    void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation, so a button left for Start to
        // find through GetComponent is still null here and this call only logs a warning; later
        // activations do refresh the state.
        UpdateButtonState();
    }

    // 元の見た目情報を保存
    private void StoreOriginalColors()
    {
        if (colorsStored) return;

        // ボタンの画像コンポーネントを取得
        buttonImage = targetButton.GetComponent<Image>();
        if (buttonImage != null)
        {
            originalImageColor = buttonImage.color;
        }

        // ボタンのテキストコンポーネントを取得
        buttonText = targetButton.GetComponentInChildren<Text>();
        if (buttonText != null)
        {
            originalTextColor = buttonText.color;
        }

        colorsStored = true;
    }

    // ボタンの見た目を更新
    private void UpdateButtonVisuals(bool isInteractable)
    {
        // Captures the originals before the first colour change, which also covers OnEnable
        // dimming the button before Start has run.
        if (!colorsStored)
        {
            StoreOriginalColors();
        }

        if (isInteractable)
        {
            // 通常状態に戻す
            if (buttonImage != null)
            {
                buttonImage.color = originalImageColor;
            }
            if (buttonText != null)
            {
                buttonText.color = originalTextColor;
            }
        }
        else
        {
            // 無効状態の見た目
            if (useCustomDisabledColor)
            {
                // カスタム色を使用
                if (buttonImage != null)
                {
                    buttonImage.color = disabledColor;
                }
                if (buttonText != null)
                {
                    buttonText.color = disabledColor;
                }
            }
            else
            {
                // 透明度を下げる
                if (buttonImage != null)
                {
                    // Starts from the stored original rather than the current colour, so dimming
                    // twice gives the same alpha instead of compounding it.
                    Color disabledImageColor = originalImageColor;
                    disabledImageColor.a *= disabledAlpha;
                    buttonImage.color = disabledImageColor;
                }
                if (buttonText != null)
                {
                    Color disabledTextColor = originalTextColor;
                    disabledTextColor.a *= disabledAlpha;
                    buttonText.color = disabledTextColor;
                }
            }
        }
    }

    public void ExecuteEvent()
    {
        // 解放済みのときだけ押せるボタンは、解放済みチェックで止めずにイベントを開始する
        EventStart(eventNo, noCheck || (disableButtonWhenLocked && !alwaysInteractable));
    }

    // 他のスクリプトから呼び出し可能なメソッド
    public void ExecuteEventWithCustomNumber(int customEventNo)
    {
        EventStart(customEventNo, noCheck);
    }

    public void ExecuteEventWithCustomParameters(int customEventNo, bool customNoCheck)
    {
        EventStart(customEventNo, customNoCheck);
    }

    // ボタンの状態を更新するメソッド（エディターのOnChangeイベントから呼び出し可能）
    public void UpdateButtonState()
    {
        if (targetButton == null)
        {
            Debug.LogWarning("[" + gameObject.name + "] targetButton is null");
            return;
        }

        int selected_character_number = CharactersWindowBehavior.GetSelectedCharacterNumber();

        // A negative number means no character is selected, so no event key can be built; the icon
        // is hidden and, under the lock options, the button is kept locked.
        if (selected_character_number < 0)
        {
            if (newIconObject != null)
                newIconObject.SetActive(false);

            // 選択前は常に非活性
            if (disableButtonWhenLocked && !alwaysInteractable)
            {
                targetButton.interactable = false;
                UpdateButtonVisuals(false);
            }
            Debug.Log("[" + gameObject.name + "] Character not ready yet. Keep button locked.");
            return;
        }


        // Same mapping as EventStart: character 0 with event 3 gives key 13, while events 10 and
        // 11 map to keys 2 and 3 for every character.
        int EventNoLoad;
        if (eventNo == 10)
            EventNoLoad = 2;
        else if (eventNo == 11)
            EventNoLoad = 3;
        else
            EventNoLoad = ((selected_character_number + 1) * 10) + eventNo;

        bool isUnlocked = IsEventAlreadyUnlocked(EventNoLoad);

        // Newアイコンの表示/非表示を制御
        if (newIconObject != null)
        {
            // The New icon shows while the event is still locked.
            newIconObject.SetActive(!isUnlocked);
        }

        // disableButtonWhenLockedがfalseの場合はボタン制御をスキップ
        if (!disableButtonWhenLocked)
        {
            // Leaves interactable and the colours as they are; only the icon has been updated.
            Debug.Log("[" + gameObject.name + "] disableButtonWhenLocked is false, keeping button enabled");
            return;
        }

        // alwaysInteractableがtrueの場合は常にボタンを有効にする
        if (alwaysInteractable)
        {
            targetButton.interactable = true;
            UpdateButtonVisuals(true); // アクティブ状態の見た目
            Debug.Log("[" + gameObject.name + "] alwaysInteractable is true, button kept enabled");
        }
        else
        {
            targetButton.interactable = isUnlocked;
            UpdateButtonVisuals(isUnlocked); // ロック状態に応じた見た目
            Debug.Log($"[{gameObject.name}] Event {eventNo} -> EventNoLoad {EventNoLoad} (Selected: {selected_character_number}) | " +
                      $"Unlocked: {isUnlocked} | Button Interactable: {isUnlocked}");
        }
    }

    // キャラクター選択変更時に呼び出すメソッド
    public void OnCharacterSelectionChanged()
    {
        UpdateButtonState();
    }

    /// <summary>
    /// Builds the key from the character chosen in CharactersWindowBehavior and resets
    /// scenarioLock, setting it again for event numbers from 7 up in trial mode (10 and 11 take
    /// their own branches), then starts the event only if it is still locked or noCheck is true.
    /// </summary>
    public static void EventStart(int eventNo, bool noCheck)
    {
        int selected_character_number = CharactersWindowBehavior.GetSelectedCharacterNumber();
        if (selected_character_number < 0)
        {
            Debug.Log(string.Format("キャラIDの取得エラー:{0}", selected_character_number));
            return;
        }

        GameState.scenarioLock = false;
        int EventNoLoad;
        if (eventNo == 10)
            EventNoLoad = 2;
        else if(eventNo == 11)
            EventNoLoad = 3;
        else
        {
            if (7 <= eventNo && GameState.Trial)
                GameState.scenarioLock = true;

            EventNoLoad = ((selected_character_number + 1) * 10) + eventNo;
        }
        // For example, with key 24 already stored as 1 and noCheck false, the call returns here
        // without starting anything.
        if (IsEventAlreadyUnlocked(EventNoLoad) && !noCheck)
        {
            // 既に読んでいる場合は何も実行しない
            return;
        }
        EventStartCore(EventNoLoad, noCheck);
    }

    /// <summary>
    /// Works like EventStart, except that the character number comes from PlayerBehavior and a skip
    /// is logged.
    /// </summary>
    public static void EventStartGame(int eventNo, bool noCheck)
    {
        int selected_character_number = PlayerBehavior.GetSelectedCharacterNumber();
        if (selected_character_number < 0)
        {
            Debug.Log($"キャラIDの取得エラー:{selected_character_number}");
            return;
        }

        GameState.scenarioLock = false;
        int EventNoLoad;
        if (eventNo == 10)
            EventNoLoad = 2;
        else if (eventNo == 11)
            EventNoLoad = 3;
        else
        {
            if (7 <= eventNo && GameState.Trial)
                GameState.scenarioLock = true;

            EventNoLoad = ((selected_character_number + 1) * 10) + eventNo;
        }

        if (!noCheck && IsEventAlreadyUnlocked(EventNoLoad))
        {
            Debug.Log($"Event {EventNoLoad} は既に解放済みのためスキップ");
            return;
        }

        EventStartCore(EventNoLoad, noCheck);
    }


    /// <summary>
    /// Takes an already mapped key and stops without any change when no build scene is named TS,
    /// even for key 9, which loads Demo instead.
    /// </summary>
    public static void EventStartCore(int eventNo, bool noCheck)
    {
        if (!DoesSceneExist("TS"))
        {
            return;
        }

        GameState.Event_no = eventNo;
        JalreTor.GameController.StopMusic();

        if (eventNo == 9)
            SceneManager.LoadScene("Demo");
        else
            SceneManager.LoadScene("TS");

        // SceneManager.LoadScene finishes in a later frame, so the unlock and the button refresh
        // below still run in the current scene.
        UnlockEvent(eventNo);

        // 関連イベントを同時に解放
        switch (eventNo)
        {
            // Keys 1, 11, 21 and 31 unlock one another: with character 0 and event 1 the key is
            // 11, and all four keys are set to 1.
            case 1:
            case 11:
            case 21:
            case 31:
                UnlockEvent(1);
                UnlockEvent(11);
                UnlockEvent(21);
                UnlockEvent(31);
                break;
        }

        // 全てのイベントボタンの状態を更新（解放された可能性があるため）
        UpdateAllEventButtons();
    }


    public static bool IsEventAlreadyUnlocked(int eventNoLoad)
    {
        // A missing key reads as 0, so an event that was never unlocked counts as locked.
        return PlayerPrefs.GetInt("UnlockedEvent_" + eventNoLoad, 0) == 1;
    }


    /// <summary>
    /// Compares the file name, without extension, of each scene path in the build settings,
    /// case-sensitively; a scene that is not in the build list is never found.
    /// </summary>
    public static bool DoesSceneExist(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string thisSceneName = Path.GetFileNameWithoutExtension(scenePath);

            if (thisSceneName == sceneName)
            {
                return true;
            }
        }
        return false;
    }

    // イベントを解放して保存
    public static void UnlockEvent(int eventNo)
    {
        // Each call saves PlayerPrefs at once, so the group unlock in EventStartCore saves five
        // times.
        PlayerPrefs.SetInt("UnlockedEvent_" + eventNo, 1);
        PlayerPrefs.Save();
        Debug.Log("Event " + eventNo + " unlocked and saved to PlayerPrefs");
    }


    // 全てのSVR_Eventインスタンスの状態を更新する静的メソッド
    public static void UpdateAllEventButtons()
    {
        // Only active SVR_Event objects in the loaded scenes are returned and refreshed.
        SVR_Event[] allEvents = FindObjectsOfType<SVR_Event>();
        foreach (var evt in allEvents)
        {
            evt.UpdateButtonState();
        }
    }

    [ContextMenu("Debug PlayerPrefs")]
    public void DebugPlayerPrefs()
    {
        int selected_character_number = JalreTor.UI.CharactersWindowBehavior.GetSelectedCharacterNumber();
        int EventNoLoad = eventNo == 10 ? 2 : eventNo == 11 ? 3 : ((selected_character_number + 1) * 10) + eventNo;

        string key = "UnlockedEvent_" + EventNoLoad;
        // The default of -1 tells a missing key apart from a stored 0.
        int value = PlayerPrefs.GetInt(key, -1);
        Debug.Log($"[DEBUG] Key: '{key}' | Value: {value} | " +
                  $"EventNo: {eventNo} | SelectedNumber: {selected_character_number} | " +
                  $"EventNoLoad: {EventNoLoad}");
    }

    [ContextMenu("Force Lock Event")]
    public void ForceLockEvent()
    {
        int selected_character_number = JalreTor.UI.CharactersWindowBehavior.GetSelectedCharacterNumber();
        int eventNoLoad = eventNo == 10 ? 2 : eventNo == 11 ? 3 : ((selected_character_number + 1) * 10) + eventNo;

        // Once the key is deleted it reads as 0, which UpdateButtonState then treats as locked.
        PlayerPrefs.DeleteKey("UnlockedEvent_" + eventNoLoad);
        PlayerPrefs.Save();
        UpdateButtonState();
        Debug.Log($"[DEBUG] Forced lock for event {eventNoLoad}");
    }

    [ContextMenu("Test Visual States")]
    public void TestVisualStates()
    {
        StartCoroutine(TestVisualStatesCoroutine());
    }

    /// <summary>
    /// Shows the locked look for one second and the unlocked look for another, then restores the
    /// real state through UpdateButtonState.
    /// </summary>
    private IEnumerator TestVisualStatesCoroutine()
    {
        Debug.Log("Testing visual states...");

        // 無効状態をテスト
        targetButton.interactable = false;
        UpdateButtonVisuals(false);
        yield return new WaitForSeconds(1f);

        // 有効状態をテスト
        targetButton.interactable = true;
        UpdateButtonVisuals(true);
        yield return new WaitForSeconds(1f);

        // 元の状態に戻す
        UpdateButtonState();
        Debug.Log("Visual state test completed");
    }
}
