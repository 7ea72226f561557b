using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

/// <summary>The home screen (Home, Home1_Button, SVR_Buttons_Menu, SVR_VolumeController; jobs 18-21).</summary>
public class HomeTests : HostTest
{
    AdvEngine engine;

    /// <summary>The home scene's objects as the scene holds them, with the trial on and the given counters.</summary>
    void LoadHome(int events, int id1 = 0, int id2 = 0, int id3 = 0, int id4 = 0, int id5 = 0, int charaEvents = 0)
    {
        Host.RegisterScene("Home", () =>
        {
            engine = MakeEngine("Param_体験版,Bool,TRUE", "Param_イベントの実行回数,Int," + events,
                "Param_ID1の実行回数,Int," + id1, "Param_ID2の実行回数,Int," + id2, "Param_ID3の実行回数,Int," + id3,
                "Param_ID4の実行回数,Int," + id4, "Param_ID5の実行回数,Int," + id5, "Param_キャライベントの実行回数,Int," + charaEvents);
            engine.Config.IsSkip = engine.Config.IsAutoBrPage = true;
            new GameObject("homeWebGLBg", typeof(Image));
            new GameObject("homeMovie", typeof(RawImage));
            for (int i = 1; i <= 5; i++)
            {
                new GameObject("home" + i, typeof(Button));
                new GameObject("SliderHome" + i, typeof(Slider)).GetComponent<Slider>().maxValue = 5;
            }
            new GameObject("minigameNew").SetActive(false);
            new GameObject("Home").AddComponent<Home>();
        });
        Host.LoadScene("Home");
    }

    static bool Interactable(string name) => GameObject.Find(name).GetComponent<Button>().interactable;
    static float SliderValue(int i) => GameObject.Find("SliderHome" + i).GetComponent<Slider>().value;
    static bool[] Buttons => Enumerable.Range(1, 5).Select(i => Interactable("home" + i)).ToArray();
    static bool MinigameShown => Object.FindObjectsOfType<GameObject>(true).First(g => g.name == "minigameNew").activeSelf;

    [Fact]
    public void HomeSetsButtonsSlidersAndMinigameFromTheCounters()
    {
        LoadHome(events: 1, id1: 1);
        Host.Step();
        Assert.Equal(new[] { true, false, false, false, false }, Buttons);
        Assert.Equal(1f, SliderValue(1));
        Assert.False(GameObject.Find("SliderHome1").GetComponent<Slider>().interactable);
        Assert.True(MinigameShown);
        Assert.False(engine.Config.IsSkip || engine.Config.IsAutoBrPage);
        Assert.True(GameObject.Find("homeMovie") != null);
    }

    [Fact]
    public void TheTrialOpensOnlyUnplayedStoriesAfterThreeEvents()
    {
        LoadHome(events: 3, id1: 1, id2: 1, id3: 0, id4: 2, id5: 0);
        Host.Step();
        Assert.Equal(new[] { false, false, true, false, true }, Buttons);
        Assert.False(MinigameShown);
        Assert.Equal(2f, SliderValue(4));
    }

    [Fact]
    public void HomeFollowsCounterChangesAndRightClickJumpsToMenu()
    {
        LoadHome(events: 1);
        Host.Step();
        engine.Param.SetParameterInt("Param_イベントの実行回数", 3);
        engine.Param.SetParameterInt("Param_ID2の実行回数", 1);
        engine.Config.IsSkip = true;
        Input.Press(KeyCode.Mouse1);
        Host.Step();
        Assert.Equal(new[] { false, false, true, true, true }, Buttons);
        Assert.Equal(1f, SliderValue(2));
        Assert.False(engine.Config.IsSkip);
        Assert.Equal(new[] { "Menu" }, engine.JumpHistory);

        Input.Press(KeyCode.Mouse1); // a frame where no counter changes
        Host.Step();
        Assert.Equal(new[] { "Menu", "Menu" }, engine.JumpHistory);
    }

    [Fact]
    public void OnWebGLTheMovieIsHidden()
    {
        Application.platform = RuntimePlatform.WebGLPlayer;
        try { LoadHome(events: 0); }
        finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        Assert.Null(GameObject.Find("homeMovie"));
        Assert.NotNull(GameObject.Find("homeWebGLBg"));
    }

    [Fact]
    public void Home1ButtonLocalizesByThresholds()
    {
        UguiLocalize.Strings["story_new"] = "New";
        UguiLocalize.Strings["story_more"] = "More";
        LoadHome(events: 0);
        var text = new GameObject("label").AddComponent<Text>();
        var button = new GameObject("home1label").AddComponent<Home1_Button>();
        button.engine = engine;
        button.buttonTextLocalize = text.gameObject.AddComponent<UguiLocalize>();
        button.localizeEntries = new System.Collections.Generic.List<Home1_Button.LocalizeEntry>
        {
            new Home1_Button.LocalizeEntry { threshold = 2, key = "story_more" },
            new Home1_Button.LocalizeEntry { threshold = 0, key = "story_new" },
        };
        Host.Step();
        Assert.Equal("New", text.text);
        engine.Param.SetParameterInt("Param_ID1の実行回数", 2);
        Host.Step();
        Assert.Equal("story_more", button.buttonTextLocalize.Key);
        Assert.Equal("More", text.text);
    }

    [Fact]
    public void MenuRightClickJumpsToBackHome()
    {
        LoadHome(events: 0);
        GameObject.Find("Home").SetActive(false); // the menu screen replaces the home screen
        new GameObject("Menu").AddComponent<SVR_Buttons_Menu>();
        Host.Step();
        Assert.Empty(engine.JumpHistory);
        Input.Press(KeyCode.Mouse1);
        Host.Step();
        Assert.Equal(new[] { "BackHome" }, engine.JumpHistory);
    }

    Slider LoadVolumeSlider()
    {
        Slider slider = null;
        Host.RegisterScene("Config", () =>
        {
            slider = new GameObject("VolumeSlider").AddComponent<Slider>();
            var volume = new GameObject("Volume").AddComponent<SVR_VolumeController>();
            volume.volumeSlider = slider;
            slider.onValueChanged.AddListener(volume.OnVolumeChanged);
        });
        Host.LoadScene("Config");
        Host.Step();
        return slider;
    }

    [Fact]
    public void TheVolumeSliderIsKeptAcrossRuns()
    {
        var slider = LoadVolumeSlider();
        Assert.Equal(1f, slider.value);
        slider.value = 0.3f;
        Assert.Equal(0.3f, AudioListener.volume, 3);

        Restart();
        Assert.Equal(1f, AudioListener.volume);
        slider = LoadVolumeSlider();
        Assert.Equal(0.3f, slider.value, 3);
        Assert.Equal(0.3f, AudioListener.volume, 3);
    }
}
