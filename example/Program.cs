// The start: plays the host's part (Unity loading the scene, the visual-novel engine running the
// scenario's rows) for the game's scripts, and prints what each row changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalreTor;
using JalreTor.Save;
using JalreTor.UI;
using JalreTor.Upgrades;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utage;

public static class Program
{
    private static AdvEngine engine;

    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: example <params.csv> <scenario.csv>");
            return 2;
        }
        var paramRows = ReadCsv(args[0]);
        var scenarioRows = ReadCsv(args[1]);

        // The first scene: the engine with the game's command dispatcher on its SendMessageTarget.
        Host.RegisterScene("Main", BuildMainScene);
        Host.LoadScene("Main");
        Host.Step();

        // The stage game's start: what GameController loaded from the data folder.
        var upgrades = GameController.SaveManager.GetSave<UpgradesSave>("Upgrades Save");
        upgrades.Init();
        Console.WriteLine($"GameController: gold {GameController.Gold.Amount}, upgrade levels " +
            string.Join(" ", Enumerable.Range(0, 3).Select(t => $"{t}:{upgrades.GetUpgradeLevel((UpgradeType)t)}")));

        // The parameter sheet: Label,Type,Value.
        foreach (var c in paramRows) engine.Param.Declare(c[0], c[1], c.Length > 2 ? c[2] : "");

        // The labels the scenario defines: a row whose Command cell is *Label.
        foreach (var c in scenarioRows.Where(c => c[0].StartsWith("*")))
            engine.DataManager.AddScenarioLabel(c[0].Substring(1));

        int row = 0;
        foreach (var c in scenarioRows)
        {
            row++;
            if (c[0].StartsWith("*"))
            {
                // The player enters the label as it reads on.
                engine.ScenarioPlayer.CurrentThread.ScenarioLabel = c[0].Substring(1);
                Console.WriteLine($"{row}: {c[0]}");
                continue;
            }
            if (c[0] != "SendMessage")
            {
                Console.WriteLine($"{row}: {c[0]} (not a SendMessage row, skipped)");
                continue;
            }
            RunRow(row, c.Skip(1).ToArray());
        }

        // A lobby visit: the cheat adds gold, upgrade 0 goes up a level, and both are saved for
        // the next run.
        new GameObject("CheatManager").AddComponent<CheatManager>().AddMoney(100);
        upgrades.SetUpgradeLevel(0, upgrades.GetUpgradeLevel(0) + 1);
        GameController.SaveManager.Save(false);
        Console.WriteLine($"GameController: saved gold {GameController.Gold.Amount}, upgrade 0 at level {upgrades.GetUpgradeLevel(0)}");

        // The lobby: its Characters button opens the window, the first character is chosen (and
        // saved), and the window's back button returns to the lobby.
        Click("Characters");
        var items = GameObject.Find("Items").transform;
        EventSystem.current.Click(items.GetChild(0).gameObject);
        Host.Step();
        Click("Back");
        Console.WriteLine($"Lobby: {items.childCount} characters listed, {GameObject.Find("Name").GetComponent<TMP_Text>().text} selected, " +
            $"Characters window {(GameObject.Find("CharactersWindow") == null ? "closed" : "open")}");
        return 0;
    }

    private static void BuildMainScene()
    {
        engine = new GameObject("AdvEngine").AddComponent<AdvEngine>();
        var target = new GameObject("AdvCommandManager");
        target.AddComponent<AdvCommandManager>();
        engine.ScenarioPlayer.SendMessageTarget = target;
        new GameObject("GameController").AddComponent<GameController>();
        BuildLobby();
    }

    /// <summary>The lobby with its Characters and Settings windows, their references set as the scene holds them.</summary>
    private static void BuildLobby()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas").transform;
        var database = Set(ScriptableObject.CreateInstance<CharactersDatabase>(), "characters", new List<CharacterData>
            { JsonUtility.FromJson<CharacterData>("{\"id\":1,\"name\":\"Aya\"}"), JsonUtility.FromJson<CharacterData>("{\"id\":2,\"name\":\"Bea\"}") });
        var prefab = Ui("Item", Ui("Prefabs", canvas, false).transform);
        Set(prefab.AddComponent<CharacterItemBehavior>(), "button", prefab.AddComponent<Button>());

        var window = Ui("CharactersWindow", canvas, false).transform;
        var characters = window.gameObject.AddComponent<CharactersWindowBehavior>();
        var back = Btn("Back", window);
        var backComponent = Set(back.gameObject.AddComponent<CharactersWindowBackButton>(), "backButton", back, "charactersWindow", characters);
        Set(characters, "database", database, "itemPrefab", prefab, "itemsParent", Ui("Items", window).transform, "backButton", back,
            "backButtonComponent", backComponent, "detailButton", Btn("Detail", window), "confirmButton", Btn("Confirm", window),
            "cancelButton", Btn("Cancel", window), "lines", Text("Lines", window), "introduction", Text("Introduction", window),
            "characterTrialText", Text("Trial", window), "characterTrialText2", Text("Trial2", window));

        var settingsWindow = Ui("SettingsWindow", canvas, false).transform;
        var settings = settingsWindow.gameObject.AddComponent<SettingsWindowBehavior>();
        foreach (var toggle in new[] { "soundToggle", "musicToggle", "vibrationToggle" })
            Set(settings, toggle, Set(Ui(toggle, settingsWindow).AddComponent<ToggleBehavior>(), "button", Btn("Button", settingsWindow)));
        Set(settings, "backButton", Btn("SettingsBack", settingsWindow));

        Set(Ui("Lobby", canvas).AddComponent<LobbyWindowBehavior>(), "charactersDatabase", database, "charactersWindow", characters,
            "settingsWindow", settings, "charactersButton", Btn("Characters", canvas), "settingsButton", Btn("Settings", canvas),
            "characterNameText", Text("Name", canvas));
    }

    private static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    private static Button Btn(string name, Transform parent) => Ui(name, parent).AddComponent<Button>();
    private static TMP_Text Text(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>Sets serialized fields (name, value, ...) as the scene file would.</summary>
    private static T Set<T>(T target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField((string)fieldsAndValues[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) { f.SetValue(target, fieldsAndValues[i + 1]); break; }
            }
        return target;
    }

    /// <summary>A click on the active object of that name, then a few frames.</summary>
    private static void Click(string name)
    {
        EventSystem.current.Click(GameObject.Find(name));
        for (int i = 0; i < 3; i++) Host.Step();
    }

    /// <summary>Runs one SendMessage row as the engine does, stepping frames while it waits.</summary>
    private static void RunRow(int row, string[] cells)
    {
        var before = engine.Param.Values.ToDictionary(p => p.Key, p => p.Value);
        int jumps = engine.JumpHistory.Count, logs = Host.Logs.Count;

        var command = new AdvCommandSendMessage(cells);
        engine.ScenarioPlayer.RunSendMessage(command);
        for (int i = 0; i < 600 && command.IsWait; i++) Host.Step();

        Console.WriteLine($"{row}: {string.Join(",", cells.Select(s => s.Contains(",") ? $"\"{s}\"" : s)).TrimEnd(',')}");
        var changed = engine.Param.Values.Where(p => !Equals(before[p.Key], p.Value)).ToList();
        foreach (var p in changed)
            Console.WriteLine($"    {p.Key}: {Show(before[p.Key])} -> {Show(p.Value)}");
        foreach (var label in engine.JumpHistory.Skip(jumps))
            Console.WriteLine($"    jumped to *{label}");
        if (changed.Count == 0 && engine.JumpHistory.Count == jumps) Console.WriteLine("    (no change)");
        var problems = Host.Logs.Skip(logs).Where(l => l.type != LogType.Log).ToList();
        foreach (var log in problems.Take(3))
            Console.WriteLine($"    {log.type}: {log.message}");
        if (problems.Count > 3) Console.WriteLine($"    ... {problems.Count - 3} more warnings or errors");
    }

    private static string Show(object value) => value is string s ? $"\"{s}\"" : value is bool b ? (b ? "TRUE" : "FALSE") : value.ToString();

    /// <summary>The rows after the header; a cell may be quoted to hold commas.</summary>
    private static List<string[]> ReadCsv(string path)
    {
        var rows = new List<string[]>();
        foreach (var text in File.ReadLines(path).Skip(1))
        {
            if (string.IsNullOrWhiteSpace(text) || text.StartsWith("//")) continue;
            var cells = new List<string>();
            var cell = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (var ch in text)
            {
                if (ch == '"') quoted = !quoted;
                else if (ch == ',' && !quoted) { cells.Add(cell.ToString().Trim()); cell.Clear(); }
                else cell.Append(ch);
            }
            cells.Add(cell.ToString().Trim());
            rows.Add(cells.ToArray());
        }
        return rows;
    }
}
