using System.Collections.Generic;
using System.Linq;
using JalreTor;
using JalreTor.Save;
using JalreTor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The lobby and its windows, each job from GameController's start in the lobby scene.</summary>
public class LobbyTests : HostTest
{
    LobbyWindowBehavior lobby;
    CharactersWindowBehavior characters;
    SettingsWindowBehavior settings;
    Button charactersButton, settingsButton, back, detail, cancel, confirm, settingsBack, exit, cheatButton, event1, event2;
    Button addMoney, openStages, resetCheats, closeCheats;
    Toggle forceComplete, forceSuicide;
    Button[] stageButtons, toggles;
    TextMeshProUGUI lobbyName, trialText, detailText;
    GameObject items, eventGroup, characterText, newIcon, popup, cheatPanel;

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();
    static Button Btn(string name, Transform parent) => Add<Button>(name, parent);

    static CharacterData Character(int id, string name, bool available = true) => JsonUtility.FromJson<CharacterData>(
        $"{{\"id\":{id},\"name\":\"{name}\",\"isAvailable\":{(available ? "true" : "false")},\"trialMessage\":\"<b>{name}</b> trial\"}}");

    /// <summary>The lobby scene: GameController, EventSystem, CheatManager and the lobby with its windows.</summary>
    void BuildLobby()
    {
        var gc = new GameObject("GameController");
        gc.SetActive(false);
        Set(gc.AddComponent<GameController>(), "sounds", new[] { "Cursor", "Button Click", "Cancel", "Coin Pick Up" }.Select(n => new AudioClip(n)).ToArray());
        gc.SetActive(true);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("CheatManager").AddComponent<CheatManager>();
        var canvas = new GameObject("Canvas").transform;
        var database = Set(ScriptableObject.CreateInstance<CharactersDatabase>(), "characters",
            new List<CharacterData> { Character(1, "Aya"), Character(2, "Bea"), Character(3, "Cid", false) });

        var prefab = Node("Item", Node("Prefabs", canvas, false).transform);
        Set(prefab.AddComponent<CharacterItemBehavior>(), "button", prefab.AddComponent<Button>());

        var cw = Node("CharactersWindow", canvas, false).transform;
        characters = cw.gameObject.AddComponent<CharactersWindowBehavior>();
        items = Node("Items", cw);
        back = Btn("Back", cw);
        var backComponent = back.gameObject.AddComponent<CharactersWindowBackButton>();
        Set(Set(backComponent, "backButton", back), "charactersWindow", characters);
        detail = Btn("Detail", cw);
        detailText = Add<TextMeshProUGUI>("DetailText", detail.transform);
        popup = Node("Popup", cw, false);
        cancel = Btn("Cancel", popup.transform);
        eventGroup = Node("CharacterEvent", cw);
        event1 = Btn("Event1", eventGroup.transform);
        newIcon = Node("New", event1.transform);
        Set(Set(Set(Set(event1.gameObject.AddComponent<SVR_Event>(), "targetButton", event1), "eventNo", 1), "disableButtonWhenLocked", false), "newIconObject", newIcon);
        event2 = Btn("Event2", eventGroup.transform);
        Set(Set(event2.gameObject.AddComponent<SVR_Event>(), "targetButton", event2), "eventNo", 2);
        characterText = Node("CharacterText", cw, false);
        trialText = Add<TextMeshProUGUI>("Trial2", cw);
        var fields = new Dictionary<string, object>
        {
            ["database"] = database, ["itemPrefab"] = prefab, ["itemsParent"] = items.transform, ["detailButton"] = detail,
            ["backButton"] = back, ["backButtonComponent"] = backComponent, ["characterEvent1Button"] = event1,
            ["characterEvent2Button"] = event2, ["characterEventButton"] = eventGroup, ["characterText"] = characterText,
            ["lines"] = Add<TextMeshProUGUI>("Lines", cw), ["introduction"] = Add<TextMeshProUGUI>("Intro", cw),
            ["characterTrialText"] = Add<TextMeshProUGUI>("Trial", cw), ["characterTrialText2"] = trialText,
            ["frameObject"] = Node("Frame", cw), ["detailButtonText"] = detailText, ["characterPopupRect"] = popup.GetComponent<RectTransform>(),
            ["characterBackgroundImage"] = Add<Image>("PopupBg", cw), ["confirmButton"] = confirm = Btn("Confirm", popup.transform), ["cancelButton"] = cancel,
        };
        foreach (var f in fields) Set(characters, f.Key, f.Value);

        var cheat = Node("CheatWindow", canvas);
        cheatPanel = Node("Panel", cheat.transform);
        forceComplete = Add<Toggle>("ForceComplete", cheatPanel.transform);
        forceSuicide = Add<Toggle>("ForceSuicide", cheatPanel.transform);
        addMoney = Btn("AddMoney", cheatPanel.transform);
        openStages = Btn("OpenStages", cheatPanel.transform);
        resetCheats = Btn("Reset", cheatPanel.transform);
        closeCheats = Btn("Close", cheatPanel.transform);
        var stages = Set(ScriptableObject.CreateInstance<StagesDatabase>(), "stages",
            Enumerable.Range(0, 3).Select(_ => ScriptableObject.CreateInstance<StageData>()).ToList());
        var cheatWindow = cheat.AddComponent<CheatWindow>();
        foreach (var f in new Dictionary<string, object> { ["stagesDatabase"] = stages, ["cheatWindowPanel"] = cheatPanel,
            ["forceCompleteToggle"] = forceComplete, ["forceSuicideToggle"] = forceSuicide, ["addMoneyButton"] = addMoney,
            ["openStageButton"] = openStages, ["resetButton"] = resetCheats, ["closeButton"] = closeCheats })
            Set(cheatWindow, f.Key, f.Value);

        var sw = Node("SettingsWindow", canvas, false).transform;
        settings = sw.gameObject.AddComponent<SettingsWindowBehavior>();
        toggles = new[] { "soundToggle", "musicToggle", "vibrationToggle" }.Select(name =>
        {
            var button = Btn(name, sw);
            Set(settings, name, Set(Set(button.gameObject.AddComponent<ToggleBehavior>(), "button", button), "onObject", Node("On", button.transform)));
            return button;
        }).ToArray();
        Set(settings, "backButton", settingsBack = Btn("Back", sw));
        Set(settings, "exitButton", exit = Btn("Exit", sw));
        Set(settings, "cheatButton", cheatButton = Btn("Cheat", sw));
        Set(settings, "cheatWindow", cheatWindow);

        var lw = Node("Lobby", canvas).transform;
        lobby = lw.gameObject.AddComponent<LobbyWindowBehavior>();
        stageButtons = Enumerable.Range(0, 3).Select(i => Btn("Stage" + i, lw)).ToArray();
        foreach (var f in new Dictionary<string, object> { ["charactersDatabase"] = database, ["charactersWindow"] = characters,
            ["settingsWindow"] = settings, ["charactersButton"] = charactersButton = Btn("Characters", lw),
            ["settingsButton"] = settingsButton = Btn("Settings", lw), ["characterNameText"] = lobbyName = Add<TextMeshProUGUI>("Name", lw),
            ["stageButtons"] = stageButtons, ["stageText"] = Add<TextMeshProUGUI>("Stage", lw) })
            Set(lobby, f.Key, f.Value);
    }

    void StartLobby()
    {
        Host.RegisterScene("Lobby", BuildLobby);
        Host.LoadScene("Lobby");
        Host.Run(0.1f);
    }

    static void Click(Component c)
    {
        EventSystem.current.Click(c.gameObject);
        Host.Run(0.05f);
    }

    static GameObject Selected => EventSystem.current.currentSelectedGameObject;
    static CharactersSave Save => LobbyWindowBehavior.GetCharactersSave();

    [Fact]
    public void LobbyShowsTheSelectionAndOpensItsWindowsAndBackReturns()
    {
        StartLobby();
        Assert.Equal("Aya", lobbyName.text);
        Assert.Equal(new[] { true, false, false }, stageButtons.Select(b => b.interactable));

        Click(charactersButton);
        Assert.True(characters.gameObject.activeSelf);
        Assert.Equal(2, items.transform.childCount); // Cid is not available
        Assert.Same(items.transform.GetChild(0).gameObject, Selected);
        Click(back);
        Assert.False(characters.gameObject.activeSelf);
        Assert.Same(charactersButton.gameObject, Selected);

        Click(settingsButton);
        Assert.True(settings.gameObject.activeSelf);
        Click(settingsBack);
        Assert.False(settings.gameObject.activeSelf);
        Assert.Same(settingsButton.gameObject, Selected);
    }

    [Fact]
    public void ChoosingABoughtCharacterSavesTheSelectionForTheNextRun()
    {
        StartLobby();
        Set(Save, "boughtCharacterIds", new List<int> { 0, 1 });
        Click(charactersButton);
        Click(items.transform.GetChild(1));
        Assert.Equal(1, Save.SelectedCharacterId);
        Assert.Equal("Bea", lobbyName.text);
        Assert.Equal("Bea trial", trialText.text); // the trial stays in force: its text without tags

        Restart();
        StartLobby();
        Assert.Equal(1, Save.SelectedCharacterId);
        Assert.Equal("Bea", lobbyName.text);
    }

    [Fact]
    public void AnUnboughtCharacterIsNotSelected()
    {
        StartLobby();
        Click(charactersButton);
        Click(items.transform.GetChild(1));
        Assert.Equal(0, Save.SelectedCharacterId);
        Assert.Equal("Aya", lobbyName.text);
    }

    [Fact]
    public void TheDetailButtonSwapsTheEventButtonsForTheText()
    {
        StartLobby();
        Click(charactersButton);
        Click(detail);
        Assert.True(characterText.activeSelf);
        Assert.False(eventGroup.activeSelf);
        Assert.Equal("詳細を閉じる", detailText.text);
        Click(detail);
        Assert.False(characterText.activeSelf);
        Assert.True(eventGroup.activeSelf); // Aya is bought
        Assert.Equal("詳細を開く", detailText.text);
    }

    [Fact]
    public void RightClickAndUiBackCloseTheWindowAndThePopupCancelsOrConfirms()
    {
        StartLobby();
        Click(charactersButton);
        Mouse.current.rightButton.Press();
        Host.Run(0.05f);
        Mouse.current.rightButton.Release();
        Assert.False(characters.gameObject.activeSelf);

        Click(charactersButton);
        popup.SetActive(true);
        GameController.InputManager.InputAsset.UI.Back.Perform();
        Assert.False(popup.activeSelf);
        Assert.True(characters.gameObject.activeSelf);
        GameController.InputManager.InputAsset.UI.Back.Perform();
        Assert.False(characters.gameObject.activeSelf);

        Host.RegisterScene("TS", () => { });
        Click(charactersButton);
        popup.SetActive(true);
        Click(confirm); // confirm starts the first event
        Assert.Equal("TS", SceneManager.GetActiveScene().name);
        Assert.Equal(11, GameState.Event_no);
    }

    [Fact]
    public void SettingsTogglesWriteTheVolumesAndVibrationForTheNextRunAndExitLoadsTs()
    {
        StartLobby();
        Click(settingsButton);
        Click(toggles[0]);
        Click(toggles[2]);
        Assert.Equal(0f, GameController.AudioManager.SoundVolume);
        Assert.Equal(1f, GameController.AudioManager.MusicVolume);
        Assert.False(GameController.VibrationManager.IsVibrationEnabled);
        Click(toggles[0]);
        Assert.Equal(1f, GameController.AudioManager.SoundVolume);

        Click(exit); // no TS scene: nothing happens
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Host.RegisterScene("TS", () => { });
        Click(exit);
        Assert.Equal("TS", SceneManager.GetActiveScene().name);
        Assert.True(GameState.Game_end);

        Restart();
        StartLobby();
        Click(settingsButton);
        Assert.Equal(new[] { true, true, false }, toggles.Select(t => t.transform.Find("On").gameObject.activeSelf));
    }

    [Fact]
    public void CheatWindowTogglesAddsMoneyOpensAllStagesResetsAndCloses()
    {
        StartLobby();
        Click(settingsButton);
        Click(cheatButton);
        Assert.True(cheatPanel.activeSelf);

        Click(forceComplete);
        Assert.True(CheatManager.Instance.ForceStageComplete);
        Click(forceSuicide);
        Assert.True(CheatManager.Instance.ForceSuicide);
        Assert.False(CheatManager.Instance.ForceStageComplete);
        Assert.False(forceComplete.isOn);
        int gold = GameController.Gold.Amount;
        Click(addMoney);
        Assert.Equal(gold + 10000, GameController.Gold.Amount);
        Click(resetCheats);
        Assert.False(forceSuicide.isOn || CheatManager.Instance.ForceSuicide);
        Click(openStages);
        Assert.All(stageButtons, b => Assert.True(b.interactable));

        Click(closeCheats);
        Assert.False(cheatPanel.activeSelf);
        Assert.Same(cheatButton.gameObject, Selected);
    }

    // Job 34: with a GameCheatController in the scene, Add Money goes through its handler, which saves.
    [Fact]
    public void AddMoneyWithTheCheatControllerIsSavedForTheNextRun()
    {
        StartLobby();
        new GameObject("Cheats").AddComponent<GameCheatController>();
        Click(settingsButton);
        Click(cheatButton);
        int gold = GameController.Gold.Amount;
        Click(addMoney);
        Assert.Equal(gold + 10000, GameController.Gold.Amount);

        Restart();
        Assert.Equal(gold + 10000, new SaveManager().GetSave<CurrencySave>("gold").Amount);
    }

    [Fact]
    public void AnEventButtonStartsItsEventInTsAndTheUnlockIsKeptForTheNextRun()
    {
        StartLobby();
        Host.RegisterScene("TS", () => { });
        Click(charactersButton);
        Assert.True(newIcon.activeSelf);     // event 11 not read yet: New
        Assert.True(event1.interactable);    // this button stays usable while locked
        Assert.False(event2.interactable);   // this one is locked until read

        Click(event1);
        Assert.Equal("TS", SceneManager.GetActiveScene().name);
        Assert.Equal(11, GameState.Event_no);

        Restart();
        StartLobby();
        Host.RegisterScene("TS", () => { });
        Click(charactersButton);
        Assert.False(newIcon.activeSelf);
        Click(event1); // already read: it does not start again
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

        // A button usable only once its event is unlocked starts it when clicked.
        SVR_Event.UnlockEvent(12);
        SVR_Event.UpdateAllEventButtons();
        Assert.True(event2.interactable);
        Click(event2);
        Assert.Equal("TS", SceneManager.GetActiveScene().name);
        Assert.Equal(12, GameState.Event_no);
    }

    [Theory]
    [InlineData(7, 17, true)]   // the trial locks the scenario of events 7 and up
    [InlineData(10, 2, false)]  // event 10 is the shared event 2
    public void EventNumbersFollowTheSelectedCharacterAndTheTrialLocksLateEvents(int eventNo, int loaded, bool locked)
    {
        StartLobby();
        Host.RegisterScene("TS", () => { });
        Click(charactersButton);
        var button = Btn("Late", eventGroup.transform);
        Set(Set(button.gameObject.AddComponent<SVR_Event>(), "eventNo", eventNo), "disableButtonWhenLocked", false);
        Host.Step();
        Click(button);
        Assert.Equal(loaded, GameState.Event_no);
        Assert.Equal(locked, GameState.scenarioLock);
        Assert.True(GameState.Trial);
    }

    [Fact]
    public void TintFadesInAndOutOnUnscaledTime()
    {
        StartLobby();
        var image = Add<Image>("Tint", lobby.transform);
        var tint = Set(Set(Set(image.gameObject.AddComponent<BackgroundTintUI>(), "image", image), "alpha", 0.6f), "duration", 0.5f);
        Time.timeScale = 0f;
        tint.Show();
        Host.Run(0.6f);
        Assert.Equal(0.6f, image.color.a, 2);
        Assert.True(image.enabled);
        tint.Hide();
        Assert.False(tint.IsVisible);
        Host.Run(0.6f);
        Assert.Equal(0f, image.color.a, 2);
        Assert.False(image.enabled);
    }

    [Fact]
    public void SelectingOrHoveringHighlightsOneButtonWithTheCursorSound()
    {
        StartLobby();
        var a = Btn("A", lobby.transform).gameObject.AddComponent<HighlightableButtonUI>();
        var b = Btn("B", lobby.transform).gameObject.AddComponent<HighlightableButtonUI>();
        a.GetComponent<Button>().Select();
        Assert.True(a.IsHighlighted);
        Assert.Contains(GameObject.Find("GameController").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "Cursor");
        EventSystem.current.PointerEnter(b.gameObject);
        Assert.True(b.IsHighlighted);
        Assert.False(a.IsHighlighted);
        EventSystem.current.PointerExit(b.gameObject);
        Assert.False(b.IsHighlighted);
    }

    [Fact]
    public void PressedButtonTextMovesDownAndBackUnlessNotInteractable()
    {
        StartLobby();
        var button = Btn("Pressed", lobby.transform);
        var text = Add<TextMeshProUGUI>("Label", button.transform);
        Set(button.gameObject.AddComponent<AdvancedButtonTextMover>(), "buttonText", text);
        Host.Step();
        EventSystem.current.PointerDown(button.gameObject);
        Host.Run(1f);
        Assert.Equal(-2f, text.transform.localPosition.y, 2);
        EventSystem.current.PointerUp(button.gameObject);
        Host.Run(1f);
        Assert.Equal(0f, text.transform.localPosition.y, 2);

        button.interactable = false;
        EventSystem.current.PointerDown(button.gameObject);
        Host.Run(1f);
        Assert.Equal(0f, text.transform.localPosition.y, 2);
    }

    [Fact]
    public void StatusBackgroundDarkensOnlyWhilePausedWithThePanelShown()
    {
        StartLobby();
        var display = Add<StatusDisplayUI>("StatusDisplay", lobby.transform);
        var panel = Node("Panel", display.transform);
        Set(display, "statusPanel", panel);
        var controller = Set(Add<StatusBackgroundController>("Background", lobby.transform), "statusDisplayUI", display);
        Host.Step();
        var background = panel.transform.GetChild(0).GetComponent<Image>();
        Assert.Equal(0f, background.color.a);

        Time.timeScale = 0f;
        Host.Step();
        Assert.Equal(0.5f, background.color.a);
        Time.timeScale = 1f;
        Host.Step();
        Assert.Equal(0f, background.color.a);
        panel.SetActive(false);
        Time.timeScale = 0f;
        Host.Step();
        Assert.Equal(0f, background.color.a);

        // A panel set while paused shows the pause background at once, placed by its own size.
        var shown = Node("Shown", display.transform);
        ((RectTransform)shown.transform).sizeDelta = new Vector2(100, 50);
        Set(Set(controller, "useCustomSize", false), "backgroundAnchor", TextAnchor.UpperLeft);
        controller.SetStatusPanel(shown);
        var placed = shown.transform.GetChild(0);
        Assert.Equal(0.5f, placed.GetComponent<Image>().color.a);
        Assert.Equal(new Vector2(60, -35), ((RectTransform)placed).anchoredPosition);
    }
}
