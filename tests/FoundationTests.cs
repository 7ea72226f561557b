/*
 * Checks the game's foundation as it runs after the first scene loads. StartGame builds the Lobby
 * scene's GameController with one click sound and the lobby music. Tests then drive the static
 * managers it exposes (audio, input, saves and gold), along with easings, the pool, upgrades,
 * cheats and stage data. Persistence tests save, call Restart, start the game again and read the
 * values back. StartUpgrades sets up the UpgradesManager the way the lobby scene does, using
 * assets built by Upgrade.
 */
using System.Collections.Generic;
using JalreTor;
using JalreTor.Audio;
using JalreTor.Easing;
using JalreTor.Input;
using JalreTor.Pool;
using JalreTor.Save;
using JalreTor.Upgrades;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>The stage game's foundation, each job from GameController's start in the first scene.</summary>
public class FoundationTests : HostTest
{
    /// <summary>
    /// Click is the controller's only sound, which is why a CANCEL_HASH request finds no clip.
    /// </summary>
    static readonly AudioClip Click = new AudioClip("Button Click"), Music = new AudioClip("Lobby Music", 60f);

    /// <summary>The first scene, holding the GameController with its sounds, loaded as the game starts.</summary>
    internal static void StartGame()
    {
        Host.RegisterScene("Lobby", () =>
        {
            var holder = new GameObject("GameController");
            // Unity defers Awake on an inactive object, so the controller wakes only after its
            // sounds and music are set.
            holder.SetActive(false);
            var controller = holder.AddComponent<GameController>();
            Set(controller, "sounds", new[] { Click });
            Set(controller, "music", Music);
            holder.SetActive(true);
        });
        Host.LoadScene("Lobby");
        // One step runs the loaded scene's start-up before the test reads the managers.
        Host.Step();
    }

    /// <summary>
    /// Returns the controller's AudioSource that holds the given clip, or null if none does.
    /// </summary>
    static AudioSource SourceOf(AudioClip clip) =>
        System.Array.Find(Object.FindObjectOfType<GameController>().GetComponents<AudioSource>(), s => s.clip == clip);

    /// <summary>An upgrade asset: "cost:value" per level.</summary>
    static UpgradeData Upgrade(int type, int devStartLevel, params string[] levels)
    {
        var data = ScriptableObject.CreateInstance<UpgradeData>();
        var list = new List<string>();
        // "100:1.1" becomes {"cost":100,"value":1.1}. A level string without a colon throws.
        foreach (var level in levels) list.Add("{\"cost\":" + level.Split(':')[0] + ",\"value\":" + level.Split(':')[1] + "}");
        // JsonUtility writes the serialized fields directly, so no setters are needed.
        JsonUtility.FromJsonOverwrite("{\"upgradeType\":" + type + ",\"devStartLevel\":" + devStartLevel + ",\"levels\":[" + string.Join(",", list) + "]}", data);
        return data;
    }

    /// <summary>The lobby's UpgradesManager with its database, as the scene holds it.</summary>
    static UpgradesManager StartUpgrades(params UpgradeData[] upgrades)
    {
        var database = ScriptableObject.CreateInstance<UpgradesDatabase>();
        Set(database, "upgrades", new List<UpgradeData>(upgrades));
        var holder = new GameObject("UpgradesManager");
        // As in StartGame, the database is set while the holder is inactive, before the manager
        // wakes.
        holder.SetActive(false);
        Set(holder.AddComponent<UpgradesManager>(), "database", database);
        holder.SetActive(true);
        return UpgradesManager.Instance;
    }

    [Fact]
    public void StartMakesTheManagersOnceAndTheyPlayTheSounds()
    {
        StartGame();
        var saves = GameController.SaveManager;
        Assert.True(SourceOf(Music).isPlaying);
        GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
        Assert.True(SourceOf(Click).isPlaying);
        GameController.AudioManager.StopSound(Click);
        Assert.False(SourceOf(Click).isPlaying);
        // CANCEL_HASH has no clip, so the call only logs a warning naming AudioManager.
        GameController.AudioManager.PlaySound(AudioManager.CANCEL_HASH);
        Assert.True(Logged(LogType.Warning, "AudioManager"));

        // Loading Lobby again makes a second controller, yet only one remains and the SaveManager
        // is the same object.
        Host.LoadScene("Lobby");
        Host.Step();
        Assert.Same(saves, GameController.SaveManager);
        Assert.Single(Object.FindObjectsOfType<GameController>());
        GameController.StopMusic();
        Assert.False(SourceOf(Music).isPlaying);
    }

    [Fact]
    public void SettingsAndTheActiveInputAreKeptAcrossRuns()
    {
        StartGame();
        var changes = new List<(InputType, InputType)>();
        GameController.InputManager.onInputChanged += (prev, next) => changes.Add((prev, next));
        // One press and release of the south button must yield a single change, from Keyboard to
        // Gamepad.
        Gamepad.current.buttonSouth.Press();
        Host.Step();
        Gamepad.current.buttonSouth.Release();
        Host.Step();
        Assert.Equal(new[] { (InputType.Keyboard, InputType.Gamepad) }, changes);

        Restart();
        StartGame();
        // The Gamepad choice comes back after Restart, and an Enter press switches to Keyboard.
        Assert.Equal(InputType.Gamepad, GameController.InputManager.ActiveInput);
        Keyboard.current.enterKey.Press();
        Host.Step();
        Assert.Equal(InputType.Keyboard, GameController.InputManager.ActiveInput);
    }

    [Fact]
    public void EasingsFollowScaledOrUnscaledTimeAndFinishOnce()
    {
        StartGame();
        var image = new GameObject("Tint").AddComponent<Image>();
        image.SetAlpha(0f);
        var group = new GameObject("Card").AddComponent<CanvasGroup>();
        var rect = new GameObject("Panel").AddComponent<RectTransform>();
        int finished = 0, nextFrame = 0;
        // With timeScale at 0 only unscaled easings advance, so the canvas-group fade stays at 1
        // yet remains active.
        Time.timeScale = 0f;
        image.DoAlpha(1f, 0.5f).SetUnscaledTime(true).SetOnFinish(() => finished++);
        var fade = group.DoAlpha(0f, 0.5f);
        var move = rect.DoAnchorPosition(new Vector2(100f, 0f), 1f).SetEasing(EasingType.SineIn).SetUnscaledTime(true);
        EasingManager.DoNextFrame(() => nextFrame++);
        Host.Step(0.25f);
        // DoNextFrame ran once. A quarter second in, the half-second fade is near 0.5, and the
        // one-second SineIn move is near 100 × (1 − cos(π/8)) ≈ 7.6, well short of the 25 a linear
        // move would reach.
        Assert.Equal(1, nextFrame);
        Assert.InRange(image.color.a, 0.49f, 0.51f);
        Assert.InRange(rect.anchoredPosition.x, 1f, 10f);
        // The stopped move keeps its position. The image fade ends at exactly 1 and its finish
        // action runs once, even though time runs on past the end.
        move.StopIfExists();
        Host.Run(0.5f);
        Assert.Equal(1f, image.color.a);
        Assert.Equal(1, finished);
        Assert.False(move.IsActive);
        Assert.InRange(rect.anchoredPosition.x, 1f, 10f);
        Assert.True(fade.IsActive);
        Assert.Equal(1f, group.alpha);
    }

    [Fact]
    public void PoolHandsOutInactiveEntitiesAgain()
    {
        var prefab = new GameObject("Card");
        // Although built with 2, the pool hands out three distinct entities. An entity made
        // inactive is free to be handed out again.
        var pool = new PoolComponent<Transform>(prefab, 2);
        var first = pool.GetEntity();
        var second = pool.GetEntity();
        var third = pool.GetEntity();
        Assert.NotSame(first, second);
        Assert.NotSame(second, third);
        second.gameObject.SetActive(false);
        Assert.Same(second, pool.GetEntity());
        pool.Destroy();
        // Unity's null comparison shows that Destroy removed first and third.
        Assert.True(first.gameObject == null && third.gameObject == null);
    }

    [Fact]
    public void GoldDepositedAndSavedIsReadBackOnTheNextRun()
    {
        StartGame();
        // Gold reads the same "gold" save, so the 500 shows at once. Spending 300 on stage 2
        // counts as a normal clear.
        GameController.SaveManager.GetSave<CurrencySave>("gold").Deposit(500);
        Assert.Equal(500, GameController.Gold.Amount);
        GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money").SetStageSpentMoney(2, 300);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        Assert.Equal(500, GameController.Gold.Amount);
        var spent = GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money");
        Assert.Equal(StageClearStatus.NormalClear, spent.GetStageClearStatus(2));
    }

    [Fact]
    public void ACellNotReadThisRunSurvivesTheFlush()
    {
        StartGame();
        GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money").SetStageSpentMoney(1, -1);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        // This run never fetches the stage save, yet saving gold must keep the stage-1 cheat clear
        // (−1) written a run earlier.
        GameController.Gold.Deposit(7);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        Assert.Equal(7, GameController.Gold.Amount);
        Assert.True(GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money").IsCheatClear(1));
    }

    [Fact]
    public void UpgradesStartAtDevLevelsAndResetRefundsWhatWasSpent()
    {
        // Type 0 starts at dev level −1, which means not acquired. Type 1 starts at level 1, and
        // levels count from 0, so its value is the second entry's 6.
        UpgradeData[] Assets() => new[] { Upgrade(0, -1, "100:1.1", "200:1.2", "300:1.3"), Upgrade(1, 1, "50:5", "60:6", "70:7") };
        StartGame();
        var upgrades = StartUpgrades(Assets());
        Assert.False(upgrades.IsUpgradeAquired((UpgradeType)0));
        Assert.Equal(0f, upgrades.GetUpgadeValue((UpgradeType)0));
        Assert.Equal(6f, upgrades.GetUpgadeValue((UpgradeType)1));
        // These take type 0 from −1 to 1 and type 1 from 1 to 2.
        upgrades.IncrementUpgradeLevel((UpgradeType)0);
        upgrades.IncrementUpgradeLevel((UpgradeType)0);
        upgrades.IncrementUpgradeLevel((UpgradeType)1);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        upgrades = StartUpgrades(Assets());
        Assert.Equal(1, upgrades.GetUpgradeLevel((UpgradeType)0));
        Assert.Equal(2, upgrades.GetUpgradeLevel((UpgradeType)1));
        // Only bought levels count: 100 and 200 for type 0, and 70 for type 1's level 2. Type 1's
        // dev start level costs nothing.
        Assert.Equal(100 + 200 + 70, upgrades.GetTotalSpentMoney());
        upgrades.ResetAllUpgrades();

        Restart();
        StartGame();
        upgrades = StartUpgrades(Assets());
        // The 370 spent is refunded to gold, and both types are back at their dev start levels.
        Assert.Equal(370, GameController.Gold.Amount);
        Assert.Equal(-1, upgrades.GetUpgradeLevel((UpgradeType)0));
        Assert.Equal(1, upgrades.GetUpgradeLevel((UpgradeType)1));
    }

    [Fact]
    public void CheatFlagsExcludeEachOtherAndFireOnceInitialised()
    {
        StartGame();
        int completes = 0, suicides = 0;
        // The cheat events are static, so the finally block unsubscribes the handlers to keep them
        // out of later tests.
        System.Action onComplete = () => completes++, onSuicide = () => suicides++;
        CheatManager.OnForceStageComplete += onComplete;
        CheatManager.OnForceSuicide += onSuicide;
        try
        {
            var cheats = new GameObject("CheatManager").AddComponent<CheatManager>();
            cheats.ForceStageComplete = true;
            // Setting ForceStageComplete does not fire the event at once; it fires once within the
            // 1.1 seconds run.
            Assert.Equal(0, completes);
            Host.Run(1.1f);
            Assert.Equal(1, completes);

            cheats.ForceSuicide = true;
            // ForceSuicide clears ForceStageComplete and fires its event at once, without a step.
            Assert.False(cheats.ForceStageComplete);
            Assert.Equal(1, suicides);

            cheats.AddMoney(250);
            cheats.AddMoney(-5);
            // The negative amount leaves gold at 250.
            Assert.Equal(250, GameController.Gold.Amount);

            cheats.ResetAllCheats();
            Assert.False(cheats.ForceSuicide);
            // Reset clears the flags and restores MoneyToAdd to 10000.
            Assert.Equal(10000, cheats.MoneyToAdd);
        }
        finally
        {
            CheatManager.OnForceStageComplete -= onComplete;
            CheatManager.OnForceSuicide -= onSuicide;
        }
    }

    [Fact]
    public void SpentMoneyRecordsKeepTheBestClear()
    {
        StartGame();
        var spent = GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money");
        Assert.Equal(StageClearStatus.NoData, spent.GetStageClearStatus(0));
        // With no record, any result is better, including a cheat clear (−1). After that a lower
        // cost wins: 500 beats −1 and 0 beats 500, but an equal amount does not.
        Assert.True(spent.IsNewRecordBetter(0, -1));
        spent.SetStageSpentMoney(0, -1);
        Assert.False(spent.IsNewRecordBetter(0, -1));
        Assert.True(spent.IsNewRecordBetter(0, 500));
        spent.SetStageSpentMoney(0, 500);
        Assert.False(spent.IsNewRecordBetter(0, 500));
        Assert.True(spent.IsNewRecordBetter(0, 0));
        spent.SetStageSpentMoney(1, 0);
        Assert.Equal(StageClearStatus.ZeroCostClear, spent.GetStageClearStatus(1));
        // The total is 500: stage 0's 500 plus stage 1's 0.
        Assert.Equal(500, spent.GetTotalSpentMoneyAllStages());

        // Cleared after a save, the records do not come back from the saved lists.
        spent.Flush();
        spent.ClearAllRecords();
        Assert.False(spent.HasRecord(0));
        // −999 is what a stage without a record reads.
        Assert.Equal(-999, spent.GetStageSpentMoney(1));
    }

    [Fact]
    public void StagesDatabaseClampsTheIdAndIsNullWhenEmpty()
    {
        var database = ScriptableObject.CreateInstance<StagesDatabase>();
        // An empty database returns null for id 0 and logs an error.
        Assert.Null(database.GetStage(0));
        Assert.True(Logged(LogType.Error, "StagesDatabase"));
        var first = ScriptableObject.CreateInstance<StageData>();
        var last = ScriptableObject.CreateInstance<StageData>();
        Set(database, "stages", new List<StageData> { first, last });
        // Out-of-range ids are clamped: 7 gives the last stage and −1 the first, with a warning
        // naming stageId=7.
        Assert.Same(last, database.GetStage(7));
        Assert.Same(first, database.GetStage(-1));
        Assert.True(Logged(LogType.Warning, "stageId=7"));
    }
}
