/*
 * Checks small UI components by building a scene or a few loose objects, advancing the host's
 * clock with Step or Run, and feeding clicks, pointer events, keys, sticks, the mouse wheel or
 * engine rows. Colours, positions, the current selection, loaded scenes and log messages are then
 * compared with expected values. Helpers such as Events, Frames, ExitButton, Chain, MoverText and
 * GalleryItem build the shared fixtures. Set fills in fields by name before the host steps the
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Utage;
using Utage.Solitaire;
using Xunit;

/// <summary>The visual-novel screens' parts (jobs 22-30).</summary>
public class ScreenTests : HostTest
{
    /// <summary>
    /// The tests call Click, PointerDown, PointerEnter and the selection methods on the EventSystem
    /// returned here, so each test needing them creates one first.
    /// </summary>
    static EventSystem Events() => new GameObject("EventSystem").AddComponent<EventSystem>();

    [Fact]
    public void ToggleMovieImageHidesAndShowsTheMovieAndShowsTheSpeed()
    {
        // The clip is registered under the path that the later MovieStart row, given only VOICE01,
        // is expected to load.
        Host.RegisterAsset("TS/Movie/VOICE01", new UnityEngine.Video.VideoClip("VOICE01"));
        AdvEngine engine = null;
        Host.RegisterScene("Home", () =>
        {
            engine = MakeEngine("Param_ムービー再生中,Bool,false");
            new GameObject("homeMovie", typeof(RawImage), typeof(UnityEngine.Video.VideoPlayer));
            var go = new GameObject("MovieToggle", typeof(Image));
            // The object stays inactive while speedLabel is assigned, so the code that runs on
            // activation already finds the label.
            go.SetActive(false);
            go.AddComponent<ToggleMovieImage>().speedLabel = new GameObject("Speed").AddComponent<Text>();
            go.SetActive(true);
        });
        Host.LoadScene("Home");
        var es = Events();
        var image = GameObject.Find("MovieToggle").GetComponent<Image>();
        var raw = GameObject.Find("homeMovie").GetComponent<RawImage>();
        var label = GameObject.Find("Speed").GetComponent<Text>();
        // Before any row runs, the label shows speed 1 with two decimals.
        Assert.Equal("x1.00\n[↑↓で切替]", label.text);

        // Each click flips the state: the first click halves the toggle's alpha and disables the
        // movie's RawImage, and the second click restores both.
        es.Click(image.gameObject);
        Assert.Equal(0.5f, image.color.a);
        Assert.False(raw.enabled);
        es.Click(image.gameObject);
        Assert.Equal(1f, image.color.a);
        Assert.True(raw.enabled);

        // With a movie started, a MovieSpeed row of 1.5 rewrites the label as x1.50.
        Row(engine, "MovieStart", "VOICE01");
        Row(engine, "MovieSpeed", "1.5");
        Assert.Equal("x1.50\n[↑↓で切替]", label.text);
    }

    [Fact]
    public void TheMouseWheelScrollsTheScrollView()
    {
        var view = new GameObject("View", typeof(RectTransform), typeof(ScrollRect));
        var scroll = view.GetComponent<ScrollRect>();
        // The view starts halfway along its vertical range.
        scroll.normalizedPosition = new Vector2(0f, 0.5f);
        view.AddComponent<GlobalScrollView>();
        Host.Step();
        // A wheel value of 0.1 moves y from 0.5 to 0.6, so here the wheel value is added straight
        // to the normalized position.
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Host.Step();
        Assert.Equal(0.6f, scroll.normalizedPosition.y, 3);
        // Adding -1 to 0.6 would give -0.4, but the expected value is 0, so the position is held
        // at the bottom of its range.
        Input.SetAxis("Mouse ScrollWheel", -1f);
        Host.Step();
        Assert.Equal(0f, scroll.normalizedPosition.y);
    }

    static Sprite[] Frames(int n)
    {
        var frames = new Sprite[n];
        // The sprites have no texture and are named f0, f1 and so on, so the shown frame can be
        // read back by name.
        for (int i = 0; i < n; i++) { frames[i] = Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero); frames[i].name = "f" + i; }
        return frames;
    }

    [Fact]
    public void KantangifFlipsThroughItsSprites()
    {
        var sr = new GameObject("gif").AddComponent<SpriteRenderer>();
        var gif = sr.gameObject.AddComponent<kantangif>();
        gif.gif = Frames(3);
        // The frames advance while stop is true, and the later change to false freezes them, so
        // this setting is the one that lets the animation run.
        gif.stop = true;
        Set(gif, "loop", true);
        var seen = new List<string>();
        for (int i = 0; i < 8; i++) { Host.Step(); seen.Add(sr.sprite.name); }
        // f0 lasts one step, then each frame lasts two steps, and after f2 the sequence wraps to
        // f0 because loop is on.
        Assert.Equal(new[] { "f0", "f1", "f1", "f2", "f2", "f0", "f0", "f1" }, seen);

        Set(gif, "loop", false);
        // With loop off, 0.2 s of steps ends on the last frame f2 and stays there.
        Host.Run(0.2f);
        Assert.Equal("f2", sr.sprite.name);
        var last = sr.sprite;
        gif.stop = false;
        // Once stop is false, even a new frame array leaves the shown sprite unchanged.
        gif.gif = Frames(3);
        Host.Run(0.2f);
        Assert.Same(last, sr.sprite);
    }

    static ClickToExit ExitButton(string name, bool exits, bool toggleable)
    {
        // The Collider lets the simulated mouse hit the button, and the Renderer's material holds
        // the colour that the tests read.
        var go = new GameObject(name, typeof(Collider));
        go.AddComponent<Renderer>().material = new Material((Shader)null);
        var button = go.AddComponent<ClickToExit>();
        Set(button, "exitToMainMenu", exits);
        Set(button, "isToggleable", toggleable);
        return button;
    }

    [Fact]
    public void ClickToExitLoadsItsSceneOnAClick()
    {
        bool menuBuilt = false;
        Host.RegisterScene("MainMenu", () => menuBuilt = true);
        Host.RegisterScene("Event", () => ExitButton("Back", true, false));
        Host.LoadScene("Event");
        Host.Step();
        var back = GameObject.Find("Back");
        // Hovering tints the button to (0.8, 0.8, 1), pressing turns it to 0.7 grey, and releasing
        // over it loads MainMenu because exitToMainMenu is true.
        MouseEvents.MoveOver(back);
        Assert.Equal(new Color(0.8f, 0.8f, 1f, 1f), back.GetComponent<Renderer>().material.color);
        MouseEvents.Down();
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1f), back.GetComponent<Renderer>().material.color);
        MouseEvents.Up();
        Assert.True(menuBuilt);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClickToExitReleasedOutsideDoesNothing()
    {
        var button = ExitButton("Back", true, false);
        Host.Step();
        MouseEvents.MoveOver(button.gameObject);
        MouseEvents.Down();
        // When the pointer leaves before release, no scene loads, the active scene name stays
        // empty and the colour goes back to white.
        MouseEvents.MoveOver(null);
        MouseEvents.Up();
        Assert.Equal("", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(Color.white, button.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ClickToExitKeyboardFocusTogglesAndMoves()
    {
        bool menuBuilt = false;
        Host.RegisterScene("MainMenu", () => menuBuilt = true);
        var exit = ExitButton("Exit", true, false);
        var toggle = ExitButton("Toggle", false, true);
        var selected = 0;
        toggle.AddSelectListener(() => selected++);
        Host.Step();
        var focused = new Color(0.8f, 0.8f, 1f, 1f);

        // With nothing focused, the down arrow focuses the first button, Exit, which takes the
        // focus tint, and Escape then clears the focus.
        Input.Press(KeyCode.DownArrow);
        Host.Step();
        Assert.Equal(focused, exit.GetComponent<Renderer>().material.color);
        Input.Press(KeyCode.Escape);
        Host.Step();
        Assert.Equal(Color.white, exit.GetComponent<Renderer>().material.color);

        // With the mouse over the toggleable button, Return selects it, fires its select listener
        // once and tints it green.
        MouseEvents.MoveOver(toggle.gameObject);
        Input.Press(KeyCode.Return);
        Host.Step();
        Assert.True(toggle.IsSelected());
        Assert.Equal(1, selected);
        Assert.Equal(new Color(0.6f, 1f, 0.6f, 1f), toggle.GetComponent<Renderer>().material.color);

        // Tab moves the focus from Toggle back to Exit, and joystick button 0 then activates Exit,
        // which loads MainMenu.
        Input.Press(KeyCode.Tab);
        Host.Step();
        Assert.Equal(focused, exit.GetComponent<Renderer>().material.color);
        Input.Press(KeyCode.JoystickButton0);
        Host.Step();
        Assert.True(menuBuilt);
    }

    // Job 25: the button that receives the focus ignores the arrow that moved it there.
    [Fact]
    public void ClickToExitOneArrowMovesTheFocusOneButton()
    {
        var buttons = new[] { ExitButton("A", false, false), ExitButton("B", false, false), ExitButton("C", false, false) };
        Host.Step();
        // The down arrow focuses A and the right arrow moves the focus to B, not two buttons along
        // to C.
        Input.Press(KeyCode.DownArrow);
        Host.Step();
        Input.Press(KeyCode.RightArrow);
        Host.Step();
        var focused = new Color(0.8f, 0.8f, 1f, 1f);
        Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.GetComponent<Renderer>().material.color == focused));

        // The stick moves the focus too, though A's Update runs before the focused B's.
        Input.SetAxis("Horizontal", 1f);
        Host.Step();
        Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.GetComponent<Renderer>().material.color == focused));
        // The axis is reset so that later steps do not keep moving the focus.
        Input.SetAxis("Horizontal", 0f);

        // The mouse taking the focus redraws the button that had it.
        MouseEvents.MoveOver(buttons[0].gameObject);
        // C loses its focus tint as soon as the mouse moves onto A.
        Assert.Equal(Color.white, buttons[2].GetComponent<Renderer>().material.color);
    }

    /// <summary>
    /// A navigates explicitly, right to B and down to D, and both targets are returned through out
    /// parameters for the assertions.
    /// </summary>
    AutoFocusTransition Chain(out Button next, out Button down)
    {
        var a = new GameObject("A").AddComponent<AutoFocusTransition>();
        next = new GameObject("B").AddComponent<Button>();
        down = new GameObject("D").AddComponent<Button>();
        a.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = next, selectOnDown = down };
        return a;
    }

    [Fact]
    public void AutoFocusHandsTheSelectionOn()
    {
        var es = Events();
        var a = Chain(out var b, out _);
        // With nextFocusTarget set, the selection passes from A to B on its own after a short
        // delay, and 0.2 s covers that delay.
        Set(a, "nextFocusTarget", b);
        Host.Step();
        a.Select();
        // Selecting A takes effect at once, while the hand-over comes later.
        Assert.Same(a.gameObject, es.currentSelectedGameObject);
        Host.Run(0.2f);
        Assert.Same(b.gameObject, es.currentSelectedGameObject);
    }

    [Fact]
    public void AutoFocusFollowsTheStickAndSkipsADisabledTarget()
    {
        var es = Events();
        var a = Chain(out var right, out var down);
        Host.Step();
        // With the stick held down when A is selected, the hand-over follows the stick to D, A's
        // down neighbour.
        Gamepad.current.leftStick.Set(new Vector2(0f, -1f));
        a.Select();
        Host.Run(0.2f);
        Assert.Same(down.gameObject, es.currentSelectedGameObject);

        Gamepad.current.leftStick.Set(Vector2.zero);
        // With no direction held, the target is the right neighbour B, so a non-interactable B
        // leaves the selection on A and an error naming 'B' is logged.
        right.interactable = false;
        a.Select();
        Host.Run(0.2f);
        Assert.Same(a.gameObject, es.currentSelectedGameObject);
        Assert.True(Logged(LogType.Error, "'B' が非アクティブまたは非インタラクト可能です"));

        // Without a PlayerInput the arrow keys are read as one vector.
        Keyboard.current["downArrow"].Press();
        // The selection is cleared so that the next Select on A counts as a fresh selection.
        es.SetSelectedGameObject(null);
        a.Select();
        Host.Run(0.2f);
        Assert.Same(down.gameObject, es.currentSelectedGameObject);
        Keyboard.current["downArrow"].Release();

        // Switched off during the delay, it still hands the selection on the next time.
        a.Select();
        a.gameObject.SetActive(false);
        a.gameObject.SetActive(true);
        // With B interactable again and no direction held, the selection goes to the right
        // neighbour B.
        right.interactable = true;
        es.SetSelectedGameObject(null);
        a.Select();
        Host.Run(0.2f);
        Assert.Same(right.gameObject, es.currentSelectedGameObject);
    }

    [Fact]
    public void AutoFocusReadsNavigateFromPlayerInput()
    {
        var es = Events();
        // The actions are built in code: a UI map whose Navigate action is bound to the gamepad
        // d-pad and given to a PlayerInput, which the component then reads instead of raw keys.
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var navigate = asset.AddActionMap("UI").AddAction("Navigate");
        navigate.AddBinding("<Gamepad>/dpad");
        new GameObject("PlayerInput").AddComponent<PlayerInput>().actions = asset;
        var a = Chain(out _, out var down);
        // With triggerOnPointerEnter on, a pointer entering A starts the hand-over without Select
        // being called.
        Set(a, "triggerOnPointerEnter", true);
        Host.Step();
        Gamepad.current.dpad.Set(new Vector2(0f, -1f));
        es.PointerEnter(a.gameObject);
        Host.Run(0.2f);
        Assert.Same(down.gameObject, es.currentSelectedGameObject);
    }

    static Text MoverText(GameObject button)
    {
        var text = new GameObject("Text").AddComponent<Text>();
        // Passing false keeps the text at local zero under the button, the rest position that the
        // assertions compare against.
        text.transform.SetParent(button.transform, false);
        return text;
    }

    [Fact]
    public void PressedButtonTextMovesDownAndBack()
    {
        var es = Events();
        var button = new GameObject("Button", typeof(Button));
        var text = MoverText(button);
        Set(button.AddComponent<utage.ButtonTextMover.AdvancedButtonTextMover>(), "buttonText", text);
        Host.Step();
        // Pressing moves the text down by 2 units and releasing brings it back to 0, and one
        // second lets each movement finish.
        es.PointerDown(button);
        Host.Run(1f);
        Assert.Equal(-2f, text.transform.localPosition.y, 2);
        es.PointerUp(button);
        Host.Run(1f);
        Assert.Equal(0f, text.transform.localPosition.y, 2);

        es.PointerEnter(button);
        es.PointerDown(button);
        // A pointer that leaves while pressed also returns the text to rest.
        es.PointerExit(button);
        Host.Run(1f);
        Assert.Equal(0f, text.transform.localPosition.y, 2);
    }

    [Fact]
    public void ToggledOnButtonTextStaysDown()
    {
        var es = Events();
        var button = new GameObject("Toggle", typeof(Toggle));
        var text = MoverText(button);
        Set(button.AddComponent<utage.ButtonToggleTextMover.AdvancedButtonTextMover>(), "buttonText", text);
        Host.Step();
        // Clicking the toggle on keeps the text down at -2 after release, clicking it off returns
        // it to 0, and a press alone on the off toggle moves it down again.
        es.Click(button);
        Host.Run(1f);
        Assert.True(button.GetComponent<Toggle>().isOn);
        Assert.Equal(-2f, text.transform.localPosition.y, 2);
        es.Click(button);
        Host.Run(1f);
        Assert.Equal(0f, text.transform.localPosition.y, 2);
        es.PointerDown(button);
        Host.Run(1f);
        Assert.Equal(-2f, text.transform.localPosition.y, 2);
    }

    UtageUguiSceneGalleryItem GalleryItem(out RawImage thumbnail)
    {
        var item = new GameObject("Item", typeof(Button)).AddComponent<UtageUguiSceneGalleryItem>();
        item.texture = new GameObject("Thumb", typeof(RawImage)).AddComponent<AdvUguiLoadGraphicFile>();
        item.texture.transform.SetParent(item.transform);
        item.title = new GameObject("Title").AddComponent<Text>();
        item.title.text = "placeholder";
        thumbnail = item.texture.GetComponent<RawImage>();
        // The thumbnail starts at 0.5 grey so the selection tint can be measured against it, and
        // the title holds placeholder text so its clearing can be seen.
        thumbnail.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        return item;
    }

    [Fact]
    public void AGalleryItemIsLockedForAnUnreadLabel()
    {
        var es = Events();
        var item = GalleryItem(out _);
        var clicked = new List<UtageUguiSceneGalleryItem>();
        // Save data without Scene1 leaves the item locked: the button is not interactable, the
        // thumbnail is hidden, the title is emptied and clicks are not reported.
        item.Init(new AdvSceneGallerySettingData("Scene1", "First night", "Gallery/Scene1"), clicked.Add, new AdvSystemSaveData());
        Assert.False(item.GetComponent<Button>().interactable);
        Assert.False(item.texture.gameObject.activeSelf);
        Assert.Equal("", item.title.text);
        es.Click(item.gameObject);
        Assert.Empty(clicked);
    }

    [Fact]
    public void AnUnlockedGalleryItemShowsItsThumbnailAndBrightensWhenSelected()
    {
        var es = Events();
        var thumb = new Texture2D(4, 4) { name = "Scene1" };
        Host.RegisterAsset("Gallery/Scene1", thumb);
        var save = new AdvSystemSaveData();
        // Recording the label in the save's gallery data unlocks the item.
        save.GalleryData.AddSceneLabel("Scene1");
        var item = GalleryItem(out var image);
        var clicked = new List<UtageUguiSceneGalleryItem>();
        item.Init(new AdvSceneGallerySettingData("Scene1", "First night", "Gallery/Scene1"), clicked.Add, save);
        Assert.True(item.texture.gameObject.activeSelf);
        // The thumbnail comes from the path given in the setting data, which is the path the
        // texture was registered under.
        Assert.Same(thumb, image.texture);
        Assert.Equal("First night", item.title.text);

        es.SetSelectedGameObject(item.gameObject);
        // Selection raises the grey from 0.5 to 0.65, and deselection brings it back to 0.5.
        Assert.Equal(new Color(0.65f, 0.65f, 0.65f, 1f), image.color);
        es.SetSelectedGameObject(null);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), image.color);
        es.Click(item.gameObject);
        Assert.Equal(new[] { item }, clicked);
    }

    [Fact]
    public void ASoundRoomItemShowsItsTitleAndReportsClicks()
    {
        var es = Events();
        var item = new GameObject("Sound", typeof(Button)).AddComponent<UtageUguiSoundRoomItem>();
        item.title = new GameObject("Title").AddComponent<Text>();
        var clicked = new List<UtageUguiSoundRoomItem>();
        // Init takes the title from the sound data and sends clicks to the given callback.
        item.Init(new AdvSoundSettingData("Morning"), clicked.Add, 0);
        Assert.Equal("Morning", item.title.text);
        es.Click(item.gameObject);
        Assert.Equal(new[] { item }, clicked);
    }

    [Fact]
    public void SelectScenarioOpensTheLabelAfterLoading()
    {
        var engine = MakeEngine();
        // While the engine is loading, SelectScenario waits: no jump is made and the title stays
        // shown.
        engine.IsLoading = true;
        var select = new GameObject("Select").AddComponent<SelectScenario>();
        select.Engine = engine;
        select.Title = new GameObject("Title").AddComponent<UtageUguiTitle>();
        select.MainGame = new GameObject("MainGame").AddComponent<UtageUguiMainGame>();
        select.MainGame.gameObject.SetActive(false);
        // ExecuteScenario.Label is static and names the label that SelectScenario opens.
        ExecuteScenario.Label = "Solitaire_Start";
        Host.Run(0.1f);
        Assert.Empty(engine.JumpHistory);
        Assert.True(select.Title.gameObject.activeSelf);

        // Once loading ends, the title is hidden, the main game is shown and exactly one jump to
        // the label is made.
        engine.IsLoading = false;
        Host.Run(0.1f);
        Assert.False(select.Title.gameObject.activeSelf);
        Assert.True(select.MainGame.gameObject.activeSelf);
        Assert.Equal(new[] { "Solitaire_Start" }, engine.JumpHistory);
    }

    [Fact]
    public void BootCustomProjectSettingGivesTheEngineItsSetting()
    {
        var setting = ScriptableObject.CreateInstance<CustomProjectSetting>();
        // The component is given the setting when the Boot scene is built, and loading that scene
        // makes the setting CustomProjectSetting.Instance.
        Host.RegisterScene("Boot", () => new GameObject("Boot").AddComponent<BootCustomProjectSetting>().CustomProjectSetting = setting);
        Host.LoadScene("Boot");
        Assert.Same(setting, CustomProjectSetting.Instance);
    }
}
