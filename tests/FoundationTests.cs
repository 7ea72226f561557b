using System.IO;
using JalreTor;
using JalreTor.Save;
using UnityEngine;
using Xunit;

/// <summary>The stage game's foundation, each job from GameController's start in the first scene.</summary>
public class FoundationTests : HostTest
{
    /// <summary>The first scene, holding the GameController, loaded as the game starts.</summary>
    static void StartGame()
    {
        Host.RegisterScene("Lobby", () => new GameObject("GameController").AddComponent<GameController>());
        Host.LoadScene("Lobby");
        Host.Step();
    }

    [Fact]
    public void GoldDepositedAndSavedIsReadBackOnTheNextRun()
    {
        StartGame();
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
        GameController.Gold.Deposit(7);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        Assert.Equal(7, GameController.Gold.Amount);
        Assert.True(GameController.SaveManager.GetSave<StageSpentMoneySave>("Stage Spent Money").IsCheatClear(1));
    }

    [Fact]
    public void ABrokenSaveFileStartsAFreshDatabase()
    {
        Directory.CreateDirectory(DataDir);
        File.WriteAllText(Path.Combine(DataDir, "save.json"), "{ not json");
        StartGame();
        Assert.Equal(0, GameController.Gold.Amount);
        Assert.True(Logged(LogType.Error, "SaveManager"));
    }

    [Fact]
    public void CheatFlagsExcludeEachOtherAndFireOnceInitialised()
    {
        StartGame();
        int completes = 0, suicides = 0;
        System.Action onComplete = () => completes++, onSuicide = () => suicides++;
        CheatManager.OnForceStageComplete += onComplete;
        CheatManager.OnForceSuicide += onSuicide;
        try
        {
            var cheats = new GameObject("CheatManager").AddComponent<CheatManager>();
            cheats.ForceStageComplete = true;
            Assert.Equal(0, completes);
            Host.Run(1.1f);
            Assert.Equal(1, completes);

            cheats.ForceSuicide = true;
            Assert.False(cheats.ForceStageComplete);
            Assert.Equal(1, suicides);

            cheats.AddMoney(250);
            cheats.AddMoney(-5);
            Assert.Equal(250, GameController.Gold.Amount);

            cheats.ResetAllCheats();
            Assert.False(cheats.ForceSuicide);
            Assert.Equal(1000, cheats.MoneyToAdd);
        }
        finally
        {
            CheatManager.OnForceStageComplete -= onComplete;
            CheatManager.OnForceSuicide -= onSuicide;
        }
    }
}
