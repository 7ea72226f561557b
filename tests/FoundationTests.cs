using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JalreTor;
using JalreTor.Save;
using JalreTor.Upgrades;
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

    /// <summary>Sets a serialized field as the inspector would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>An upgrade asset: "cost:value" per level.</summary>
    static UpgradeData Upgrade(int type, int devStartLevel, params string[] levels)
    {
        var data = ScriptableObject.CreateInstance<UpgradeData>();
        var list = new List<string>();
        foreach (var level in levels) list.Add("{\"cost\":" + level.Split(':')[0] + ",\"value\":" + level.Split(':')[1] + "}");
        JsonUtility.FromJsonOverwrite("{\"upgradeType\":" + type + ",\"devStartLevel\":" + devStartLevel + ",\"levels\":[" + string.Join(",", list) + "]}", data);
        return data;
    }

    /// <summary>The lobby's UpgradesManager with its database, as the scene holds it.</summary>
    static UpgradesManager StartUpgrades(params UpgradeData[] upgrades)
    {
        var database = ScriptableObject.CreateInstance<UpgradesDatabase>();
        Set(database, "upgrades", new List<UpgradeData>(upgrades));
        var holder = new GameObject("UpgradesManager");
        holder.SetActive(false);
        Set(holder.AddComponent<UpgradesManager>(), "database", database);
        holder.SetActive(true);
        return UpgradesManager.Instance;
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
    public void UpgradesStartAtDevLevelsAndResetRefundsWhatWasSpent()
    {
        UpgradeData[] Assets() => new[] { Upgrade(0, -1, "100:1.1", "200:1.2", "300:1.3"), Upgrade(1, 1, "50:5", "60:6", "70:7") };
        StartGame();
        var upgrades = StartUpgrades(Assets());
        Assert.False(upgrades.IsUpgradeAquired((UpgradeType)0));
        Assert.Equal(0f, upgrades.GetUpgadeValue((UpgradeType)0));
        Assert.Equal(6f, upgrades.GetUpgadeValue((UpgradeType)1));
        upgrades.IncrementUpgradeLevel((UpgradeType)0);
        upgrades.IncrementUpgradeLevel((UpgradeType)0);
        upgrades.IncrementUpgradeLevel((UpgradeType)1);
        GameController.SaveManager.Save(false);

        Restart();
        StartGame();
        upgrades = StartUpgrades(Assets());
        Assert.Equal(1, upgrades.GetUpgradeLevel((UpgradeType)0));
        Assert.Equal(2, upgrades.GetUpgradeLevel((UpgradeType)1));
        Assert.Equal(100 + 200 + 70, upgrades.GetTotalSpentMoney());
        upgrades.ResetAllUpgrades();

        Restart();
        StartGame();
        upgrades = StartUpgrades(Assets());
        Assert.Equal(370, GameController.Gold.Amount);
        Assert.Equal(-1, upgrades.GetUpgradeLevel((UpgradeType)0));
        Assert.Equal(1, upgrades.GetUpgradeLevel((UpgradeType)1));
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
