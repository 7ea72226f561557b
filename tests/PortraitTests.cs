using System;
using System.Collections.Generic;
using JalreTor;
using JalreTor.Abilities;
using JalreTor.Abilities.UI;
using JalreTor.UI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using JalreTor.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The standing portrait, the revive helper and the in-stage cheats (jobs 32-34), from
/// GameController's start in the lobby and StageController's start in the stage scene.
/// </summary>
public class PortraitTests : HostTest
{
    readonly Sprite normal = Blank("Normal"), hurt = Blank("Damaged"), dead = Blank("Death"), levelUp = Blank("Level Up");
    readonly SVR_CharacterStandingData data = ScriptableObject.CreateInstance<SVR_CharacterStandingData>();
    PlayerBehavior player;
    HealthbarBehavior healthbar;
    ExperienceManager experience;
    SVR_StandingImageManager portrait;
    Image standing;
    VideoPlayer video;
    RawImage videoImage;
    StageFailedScreen failedScreen;
    CanvasGroup completeGroup;
    Toggle forceComplete, forceDeath;
    PlayableDirector director;

    static Sprite Blank(string name) =>
        Sprite.Create(new Texture2D(60, 90) { name = name }, new Rect(0, 0, 60, 90), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// The lobby (GameController, CheatManager, the cheat window) with character id 1 selected, then the
    /// stage: player, XP, StageController, the portrait with its revive helper, the cheat controller
    /// and the two screens. Character id 1 is portrait number 2.
    /// </summary>
    void Build(VideoClip clip = null, bool completeScreen = true, Action<CheatManager> inLobby = null)
    {
        data.characters.Add(new SVR_CharacterStandingData.CharacterStanding { characterNumber = 1, normalSprite = Blank("Other") });
        data.characters.Add(new SVR_CharacterStandingData.CharacterStanding
        {
            characterNumber = 2, characterName = "Two", normalSprite = normal, damagedSprite = hurt,
            deathSprite = dead, levelUpSprite = levelUp, normalVideoClip = clip
        });

        Host.RegisterScene("Lobby", () =>
        {
            new GameObject("GameController").AddComponent<GameController>();
            new GameObject("CheatManager").AddComponent<CheatManager>();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.SetActive(false);
            var window = canvas.AddComponent<CheatWindow>();
            Set(window, "cheatWindowPanel", Ui("Cheat Panel", canvas.transform));
            Set(window, "forceCompleteToggle", forceComplete = Ui("Complete", canvas.transform).AddComponent<Toggle>());
            Set(window, "forceSuicideToggle", forceDeath = Ui("Death", canvas.transform).AddComponent<Toggle>());
            canvas.SetActive(true);
        });
        Host.RegisterScene("Stage", BuildStage);
        Host.LoadScene("Lobby");
        GameController.SaveManager.GetSave<CharactersSave>("Characters").SetSelectedCharacterId(1);
        Host.Run(1.1f);
        inLobby?.Invoke(CheatManager.Instance);

        this.completeScreen = completeScreen;
        Host.LoadScene("Stage");
        Host.Step();
    }

    bool completeScreen;

    void BuildStage()
    {
        var playerObject = new GameObject("Player");
        playerObject.SetActive(false);
        healthbar = new GameObject("Healthbar").AddComponent<HealthbarBehavior>();
        healthbar.transform.SetParent(playerObject.transform);
        player = Set(playerObject.AddComponent<PlayerBehavior>(), "healthbar", healthbar);
        playerObject.SetActive(true);

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var failed = Ui("Stage Failed Screen", canvas.transform);
        failed.SetActive(false);
        failedScreen = failed.AddComponent<StageFailedScreen>();
        if (completeScreen)
        {
            // The complete screen waits faded out on an active object.
            var complete = Ui("Stage Complete Screen", canvas.transform);
            completeGroup = complete.AddComponent<CanvasGroup>();
            completeGroup.alpha = 0f;
            Set(complete.AddComponent<StageCompleteScreen>(), "canvasGroup", completeGroup);
        }

        var root = new GameObject("Stage");
        root.SetActive(false);
        var xpData = ScriptableObject.CreateInstance<ExperienceData>();
        xpData.levels = new List<ExperienceDataLevel> { new ExperienceDataLevel { xp = 10 }, new ExperienceDataLevel { xp = 20 } };
        experience = Set(root.AddComponent<ExperienceManager>(), "experienceData", xpData);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var card = new GameObject("Card", typeof(RectTransform), typeof(AbilityCardBehavior));
        card.transform.SetParent(prefabs.transform);
        var window = Ui("Abilities Window", root.transform);
        window.SetActive(false);
        var abilities = window.AddComponent<AbilitiesWindowBehavior>();
        Set(abilities, "abilityCardPrefab", card);
        Set(abilities, "panelRect", Ui("Panel", window.transform).transform);
        var stage = root.AddComponent<StageController>();
        Set(stage, "experienceManager", experience);
        Set(stage, "abilitiesWindow", abilities);
        Set(stage, "abilityManager", Set(root.AddComponent<AbilityManager>(), "database", ScriptableObject.CreateInstance<AbilitiesDatabase>()));
        Set(stage, "player", player);
        Set(stage, "stageFailedScreen", failedScreen);
        root.SetActive(true);

        var frame = Ui("Portrait", canvas.transform);
        ((RectTransform)frame.transform).sizeDelta = new Vector2(300, 400);
        frame.SetActive(false);
        portrait = frame.AddComponent<SVR_StandingImageManager>();
        portrait.characterData = data;
        portrait.standingImageDisplay = standing = Ui("Standing", frame.transform).AddComponent<Image>();
        portrait.videoPlayer = video = frame.AddComponent<VideoPlayer>();
        portrait.videoDisplay = videoImage = Ui("Video", frame.transform).AddComponent<RawImage>();
        frame.SetActive(true);
        new GameObject("Revive Detection").AddComponent<SVR_ReviveDetectionHelper>();
        new GameObject("Cheats").AddComponent<GameCheatController>();

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        timeline.CreateTrack<CameraTrack>("Camera").CreateClip<CameraControl>().duration = 60;
        director = new GameObject("Director").AddComponent<PlayableDirector>();
        director.playableAsset = timeline;
    }

    // Jobs 32 and 33: the selected character's portrait; a hit shows the damage sprite and then the
    // normal one; death shows the death sprite until the helper sees the health come back.
    [Fact]
    public void PortraitFollowsHitsDeathAndRevive()
    {
        Build();
        Assert.Same(normal, standing.sprite);

        player.TakeDamage(10);
        Assert.Same(hurt, standing.sprite);
        Host.Run(0.6f);
        Assert.Same(normal, standing.sprite);

        player.TakeDamage(500);
        Assert.Same(dead, standing.sprite);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(failedScreen.gameObject.activeSelf);
        Host.Run(1f);
        Assert.Same(dead, standing.sprite);

        healthbar.Init(100);
        Host.Run(0.3f);
        Assert.Same(normal, standing.sprite);
        Assert.True(Logged(LogType.Log, "SVR_ReviveDetectionHelper: Player revive detected"));
    }

    // Job 32: a level up shows the level-up sprite, grown and flashing, then the normal one; hits
    // meanwhile change nothing.
    [Fact]
    public void LevelUpShowsLevelUpSprite()
    {
        Build();
        experience.AddXP(10);
        Assert.Same(levelUp, standing.sprite);
        Host.Run(0.15f);
        Assert.True(standing.transform.localScale.x > 1.1f);
        player.TakeDamage(10);
        Assert.Same(levelUp, standing.sprite);

        Host.Run(2.2f);
        Assert.Same(normal, standing.sprite);
        Assert.Equal(1f, standing.transform.localScale.x);
    }

    // Job 32: the portrait applied again keeps its offset and its background's alpha, and after a
    // level up the normal size comes back.
    [Fact]
    public void PortraitKeepsItsOffsetBackgroundAlphaAndSize()
    {
        Build();
        var two = data.characters[1];
        two.standingImageOffset = new Vector2(10, 0);
        two.backgroundSprite = Blank("Background");
        two.backgroundAlpha = 0.5f;
        two.levelUpImageScale = 0.5f;
        portrait.backgroundImageDisplay = Ui("Background", portrait.transform).AddComponent<Image>();
        portrait.UpdateCharacterFromMonsterSurvivors();
        Host.Run(0.5f);
        Assert.Equal(0.5f, portrait.backgroundImageDisplay.color.a);
        portrait.UpdateCharacterFromMonsterSurvivors();
        Assert.Equal(new Vector2(10, 0), standing.rectTransform.anchoredPosition);

        var size = standing.rectTransform.sizeDelta;
        experience.AddXP(10);
        Assert.NotEqual(size, standing.rectTransform.sizeDelta);
        Host.Run(2.2f);
        Assert.Same(normal, standing.sprite);
        Assert.Equal(size, standing.rectTransform.sizeDelta);
    }

    // Job 32: a video portrait plays its clip into a render texture of the clip's size; a hit shows
    // the damage sprite in its place, and the video plays again after.
    [Fact]
    public void VideoPortraitPlaysItsClip()
    {
        var clip = new VideoClip("Portrait", 720, 1280, 5);
        Build(clip);
        player.TakeDamage(10); // while the clip is still preparing
        Host.Step();
        Assert.Same(hurt, standing.sprite);
        Assert.True(standing.gameObject.activeSelf);
        Host.Run(0.7f);
        Assert.True(video.isPlaying);
        Assert.Same(clip, video.clip);
        Assert.True(video.isLooping);
        Assert.True(videoImage.gameObject.activeSelf);
        Assert.False(standing.gameObject.activeSelf);
        var texture = Assert.IsType<RenderTexture>(videoImage.texture);
        Assert.Same(texture, video.targetTexture);
        Assert.Equal(1280, texture.height);

        player.TakeDamage(10);
        Assert.False(video.isPlaying);
        Assert.True(standing.gameObject.activeSelf);
        Assert.Same(hurt, standing.sprite);
        Host.Run(0.7f);
        Assert.True(video.isPlaying);
        Assert.False(standing.gameObject.activeSelf);
    }

    // Job 34: force death ticked in the cheat window kills the player when the stage starts; the
    // stage shows the failed screen and pauses.
    [Fact]
    public void ForceDeathFromTheCheatWindowKillsThePlayer()
    {
        Build(inLobby: cheats => forceDeath.isOn = true);
        Assert.True(CheatManager.Instance.ForceSuicide);
        Host.Run(0.5f);

        Assert.True(healthbar.IsZero);
        Assert.True(failedScreen.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(dead, standing.sprite);
    }

    // Job 34: force complete ticked in the cheat window shows the complete screen when the stage starts, and pauses.
    [Fact]
    public void ForceCompleteShowsTheCompleteScreen()
    {
        Build(inLobby: cheats => forceComplete.isOn = true);
        Host.Run(0.5f);

        Assert.Equal(1f, completeGroup.alpha);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(healthbar.IsZero);
    }

    // Job 34: with no complete screen, force complete (raised in the stage) moves the playing timeline to its end.
    [Fact]
    public void ForceCompleteWithoutScreenEndsTheTimeline()
    {
        Build(completeScreen: false);
        Assert.Equal(PlayState.Playing, director.state);
        CheatManager.Instance.ForceStageComplete = true;
        Host.Run(0.5f);

        Assert.True(Logged(LogType.Log, "Timeline safely progressed"));
        Assert.Equal(PlayState.Paused, director.state);
        Assert.Equal(0d, director.time);
    }

    // Job 34: a complete screen found by its name stays shown, though its canvas's name holds "UI".
    [Fact]
    public void ForceCompleteKeepsAScreenFoundByNameShown()
    {
        Build(completeScreen: false);
        var canvas = new GameObject("Game UI", typeof(RectTransform), typeof(Canvas));
        var screen = Ui("Stage Complete Screen", canvas.transform);
        screen.AddComponent<Image>();
        CheatManager.Instance.ForceStageComplete = true;
        Host.Run(0.5f);

        Assert.True(screen.activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
    }

    // Job 32: hits are not shown while a window such as the abilities window is open, nor for a
    // selection without portrait data.
    [Fact]
    public void HitsAreNotShownWhileAWindowIsOpen()
    {
        Build();
        var window = GameObject.Find("Stage").transform.Find("Abilities Window").gameObject;
        window.SetActive(true);
        Host.Run(0.15f);
        player.TakeDamage(10);
        Assert.Same(normal, standing.sprite);

        window.SetActive(false);
        Host.Run(0.15f);
        player.TakeDamage(10);
        Assert.Same(hurt, standing.sprite);
        Host.Run(0.6f);

        GameController.SaveManager.GetSave<CharactersSave>("Characters").SetSelectedCharacterId(5);
        portrait.UpdateCharacterFromMonsterSurvivors();
        Assert.True(Logged(LogType.Warning, "Character data not found for character number 6"));
        player.TakeDamage(10);
        Assert.Same(normal, standing.sprite);
    }

    // Job 34: a failed screen that is already findable is shown at once, and the player lives.
    [Fact]
    public void ForceDeathShowsAnActiveFailedScreenWithoutKilling()
    {
        Build();
        failedScreen.gameObject.SetActive(true);
        CheatManager.Instance.ForceSuicide = true;
        Host.Run(0.5f);

        Assert.True(Logged(LogType.Log, "StageFailedScreen.Show() called successfully"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(healthbar.IsZero);
        Assert.Same(normal, standing.sprite);
    }
}
