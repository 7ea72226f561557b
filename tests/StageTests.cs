using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalreTor;
using JalreTor.Abilities;
using JalreTor.Abilities.UI;
using JalreTor.Enemy;
using JalreTor.Timeline;
using JalreTor.Timeline.Bossfight;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

/// <summary>The stage (jobs 47-53), from GameController's and StageController's start in a built scene.</summary>
public class StageTests : HostTest
{
    readonly GameObject prefabs;
    StageController stage;
    PlayerBehavior player;
    ExperienceManager experience;
    AbilitiesWindowBehavior window;
    RectMask2D xpMask;
    TMP_Text xpLevelText;
    Button reroll, skip;
    TMP_Text remainingText;
    Transform cardsHolder;
    readonly List<AbilityData> abilities = new List<AbilityData>();
    int weapons; // how many of the four abilities are weapons (active abilities)
    readonly TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();

    public StageTests()
    {
        // Prefabs wait under an inactive holder, as assets that never wake.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
    }

    GameObject Prefab(string name, Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(prefabs.transform);
        return go;
    }

    GameObject EnemyPrefab<T>(string name) where T : EnemyBehavior
    {
        var go = Prefab(name, new[] { typeof(CircleCollider2D), typeof(T) });
        Set(go.GetComponent<T>(), "enemyCollider", go.GetComponent<CircleCollider2D>());
        return go;
    }

    GameObject ChargerPrefab()
    {
        var go = EnemyPrefab<ChargeAndDieEnemyBehavior>("Charger");
        var warning = new GameObject("Warning").AddComponent<SpriteRenderer>();
        warning.transform.SetParent(go.transform);
        var charger = go.GetComponent<ChargeAndDieEnemyBehavior>();
        Set(charger, "animator", go.AddComponent<Animator>());
        Set(charger, "chargeWarningSprite", warning);
        Set(charger, "fenceOffset", new Vector2(1, 1));
        Set(charger, "warningDistance", 4f);
        Set(charger, "initialWaitTime", 0.2f);
        Set(charger, "chargeWarningDuration", 0.5f);
        Set(charger, "chargeSpeed", 20f);
        Set(charger, "maxChargeDistance", 100f);
        return go;
    }

    GameObject WaspPrefab()
    {
        var go = EnemyPrefab<QueenWaspBehavior>("Queen Wasp");
        var stinger = Prefab("Stinger", new[] { typeof(WaspProjectileBehavior) });
        var wasp = go.GetComponent<QueenWaspBehavior>();
        Set(wasp, "projectilePrefab", stinger);
        // The animator sits with the events handler: Unity sends a clip's events to the animator's object.
        var events = new GameObject("Sprite").AddComponent<QueenWaspEventsHandler>();
        events.transform.SetParent(go.transform);
        Set(events, "queenWasp", wasp);
        Set(wasp, "animator", events.gameObject.AddComponent<Animator>());
        return go;
    }

    /// <summary>The lobby's GameController, then the stage scene: camera, player, field, spawner, abilities, XP, window.</summary>
    void Build(params (EnemyType type, GameObject prefab)[] enemies)
    {
        new GameObject("GameController").AddComponent<GameController>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        var playerObject = new GameObject("Player");
        playerObject.SetActive(false);
        player = Set(playerObject.AddComponent<PlayerBehavior>(), "healthbar", new GameObject("Healthbar").AddComponent<HealthbarBehavior>());
        playerObject.SetActive(true);

        var root = new GameObject("Stage");
        root.SetActive(false);
        var field = root.AddComponent<FieldManager>();
        var spawner = Set(root.AddComponent<EnemiesSpawner>(), "enemyPrefabs",
            enemies.Select(e => new EnemiesSpawner.EnemyPrefab { type = e.type, prefab = e.prefab }).ToList());
        Set(spawner, "poolSize", 2);

        for (int i = 0; i < 4; i++)
        {
            var ability = ScriptableObject.CreateInstance<AbilityData>();
            Set(ability, "abilityType", (AbilityType)i);
            Set(ability, "title", "Ability " + i);
            Set(ability, "isActiveAbility", i < weapons);
            Set(ability, "levelsCount", 2);
            abilities.Add(ability);
        }
        var database = Set(ScriptableObject.CreateInstance<AbilitiesDatabase>(), "abilities", abilities);
        var abilityManager = Set(root.AddComponent<AbilityManager>(), "database", database);

        var xpData = ScriptableObject.CreateInstance<ExperienceData>();
        xpData.levels = new List<ExperienceDataLevel> { new ExperienceDataLevel { xp = 10 }, new ExperienceDataLevel { xp = 20 } };
        var xpUi = Ui("XP").AddComponent<ExperienceUI>();
        xpMask = Ui("Bar", xpUi.transform).AddComponent<RectMask2D>();
        ((RectTransform)xpMask.transform).sizeDelta = new Vector2(200, 20);
        xpLevelText = Ui("Level", xpUi.transform).AddComponent<TextMeshProUGUI>();
        Set(xpUi, "rectMask", xpMask);
        Set(xpUi, "levelText", xpLevelText);
        experience = root.AddComponent<ExperienceManager>();
        Set(experience, "experienceData", xpData);
        Set(experience, "experienceUI", xpUi);

        window = BuildWindow(root.transform);

        stage = root.AddComponent<StageController>();
        Set(stage, "fieldManager", field);
        Set(stage, "enemiesSpawner", spawner);
        Set(stage, "abilityManager", abilityManager);
        Set(stage, "experienceManager", experience);
        Set(stage, "abilitiesWindow", window);
        root.SetActive(true);

        new GameObject("Director").AddComponent<PlayableDirector>().playableAsset = timeline;
        Host.Step();
    }

    AbilitiesWindowBehavior BuildWindow(Transform parent)
    {
        var go = Ui("Abilities Window", parent);
        go.SetActive(false);
        var w = go.AddComponent<AbilitiesWindowBehavior>();

        var card = Prefab("Card", new[] { typeof(RectTransform), typeof(CanvasGroup), typeof(Button), typeof(AbilityCardBehavior) });
        Set(card.GetComponent<AbilityCardBehavior>(), "button", card.GetComponent<Button>());
        Set(card.GetComponent<AbilityCardBehavior>(), "canvasGroup", card.GetComponent<CanvasGroup>());

        var preview = Ui("Preview", go.transform);
        Set(preview.AddComponent<AbilityPreviewIcon>(), "iconImage", preview.AddComponent<Image>());
        var hud = Ui("HUD", go.transform);

        Set(w, "levelUpTextObject", Ui("Level Up", go.transform));
        Set(w, "weaponSelectTextObject", Ui("Weapon Select", go.transform));
        Set(w, "panelRect", Ui("Panel", go.transform).transform);
        Set(w, "abilityCardPrefab", card);
        Set(w, "abilitiesHolder", cardsHolder = Ui("Cards", go.transform).transform);
        Set(w, "rerollSkipContainer", Ui("Reroll Skip", go.transform));
        Set(w, "rerollButton", reroll = Ui("Reroll", go.transform).AddComponent<Button>());
        Set(w, "skipButton", skip = Ui("Skip", go.transform).AddComponent<Button>());
        Set(w, "remainingUsesText", remainingText = Ui("Remaining", go.transform).AddComponent<TextMeshProUGUI>());
        Set(w, "activeAbilitiesContainer", Ui("Active", hud.transform).transform);
        Set(w, "passiveAbilitiesContainer", Ui("Passive", hud.transform).transform);
        Set(w, "previewIconPrefab", preview);
        return w;
    }

    T Clip<T>(TrackAsset track, double start, double duration, params (string field, object value)[] values) where T : PlayableAsset
    {
        var clip = track.CreateClip<T>();
        clip.start = start;
        clip.duration = duration;
        foreach (var (field, value) in values) Set((T)clip.asset, field, value);
        return (T)clip.asset;
    }

    WaveTrack Waves(EnemyType type) => Set(timeline.CreateTrack<WaveTrack>("Waves"), "enemyType", type);

    static List<EnemyBehavior> Alive() => UnityEngine.Object.FindObjectsOfType<EnemyBehavior>().Where(e => e.IsAlive).ToList();

    List<AbilityCardBehavior> Cards() => cardsHolder.GetComponentsInChildren<AbilityCardBehavior>().ToList();

    // Job 49: a burst wave of 3 spawns one enemy at each of its burst times 0, 1 and 2, on the field's border.
    [Fact]
    public void BurstWaveSpawnsAtItsBurstTimes()
    {
        Clip<BurstWave>(Waves(EnemyType.Regular), 0, 3, ("burstCount", 3));
        Build((EnemyType.Regular, EnemyPrefab<EnemyBehavior>("Enemy")));

        Assert.Single(Alive());
        var first = Alive()[0].transform.position;
        Assert.True(Mathf.Abs(Mathf.Abs(first.x) - 10) < 0.1f || Mathf.Abs(Mathf.Abs(first.y) - 10) < 0.1f);
        Host.Run(0.9f);
        Assert.Single(Alive());
        Host.Run(0.2f);
        Assert.Equal(2, Alive().Count);
        Host.Run(1f);
        Assert.Equal(3, Alive().Count);
        Host.Run(2f);
        Assert.Equal(3, Alive().Count);
    }

    // Job 49: a continuous wave of 2 per second spawns 2 in its first second, on a circle around the player;
    // its override stops them.
    [Fact]
    public void ContinuousWaveSpawnsAtItsRate()
    {
        var wave = Clip<ContinuousWave>(Waves(EnemyType.Regular), 0, 10, ("continuousSpawnPerSecond", 2f), ("circularSpawn", true),
            ("waveOverride", new WaveOverride { speedMultiplier = 0 }));
        Build((EnemyType.Regular, EnemyPrefab<EnemyBehavior>("Enemy")));
        Assert.Equal(10, wave.EnemiesCount); // half the rate over the clip's 10 seconds
        player.transform.position = new Vector3(3, 0, 0);

        Host.Run(0.95f);
        Assert.Equal(2, Alive().Count);
        Assert.Equal(8f, Vector2.Distance(Alive()[1].transform.position, player.transform.position), 3);
        Host.Run(1f);
        Assert.Equal(4, Alive().Count);
    }

    // Job 49: a maintain wave brings in a new enemy as soon as its charger dies at the fence.
    [Fact]
    public void MaintainWaveRefillsAKilledEnemy()
    {
        Clip<MaintainWave>(Waves(EnemyType.Charger), 0, 10, ("enemiesCount", 1), ("circularSpawn", true));
        Build((EnemyType.Charger, ChargerPrefab()));

        var first = Alive().Single();
        for (int i = 0; i < 300 && first.IsAlive; i++) Host.Step();
        Assert.False(first.IsAlive);
        Host.Step();
        Assert.NotSame(first, Alive().Single());
    }

    // Job 49: camera clips ease the camera's size over the clip; a boss track takes boss clips only, and its boss comes in.
    [Fact]
    public void CameraClipEasesSizeAndBossTrackTakesBossClips()
    {
        Clip<CameraControl>(timeline.CreateTrack<CameraTrack>("Camera"), 0, 2, ("targetCameraSize", 9f));
        var bossTrack = timeline.CreateTrack<BossTrack>("Boss");
        Clip<Boss>(bossTrack, 1, 5, ("bossType", EnemyType.QueenWasp));
        Assert.Throws<InvalidOperationException>(() => bossTrack.CreateClip<BurstWave>());
        Build((EnemyType.QueenWasp, WaspPrefab()));

        Host.Run(0.95f);
        Assert.InRange(Camera.main.orthographicSize, 6.8f, 7.1f);
        Assert.Empty(Alive());
        Host.Run(1.1f);
        Assert.Equal(9f, Camera.main.orthographicSize, 3);
        Assert.IsType<QueenWaspBehavior>(Alive().Single());
    }

    // Job 50: the charger waits, warns with a growing line aimed at the player, charges and dies at the fence.
    [Fact]
    public void ChargerWarnsChargesAndDiesAtTheFence()
    {
        Build((EnemyType.Charger, ChargerPrefab()));
        var charger = (ChargeAndDieEnemyBehavior)StageController.EnemiesSpawner.Spawn(EnemyType.Charger, null, true, 1).Single();
        var warning = charger.GetComponentInChildren<SpriteRenderer>(true);
        var animator = charger.GetComponent<Animator>();
        var start = charger.transform.position;

        Host.Run(0.1f);
        Assert.False(warning.gameObject.activeSelf);
        Host.Run(0.4f);
        Assert.True(warning.gameObject.activeSelf);
        Assert.InRange(warning.size.y, 1f, 3f);
        Assert.Equal(start, charger.transform.position);
        Host.Run(0.4f);
        Assert.True(animator.GetBool(Animator.StringToHash("IsCharging")));
        Assert.False(warning.gameObject.activeSelf);
        Assert.NotEqual(start, charger.transform.position);

        for (int i = 0; i < 120 && charger.IsAlive; i++) Host.Step();
        Assert.False(charger.IsAlive);
        Assert.False(animator.GetBool(Animator.StringToHash("IsCharging")));
        // It passed the player and stopped inside the fence on the far side.
        Assert.True(StageController.FieldManager.ValidatePosition(charger.transform.position, new Vector2(1, 1), true));
        Assert.True(Vector2.Dot(charger.transform.position, start) < 0);
        Host.Run(0.3f);
        Assert.False(charger.gameObject.activeSelf);
    }

    // Job 51: the shoot animation's event makes the queen wasp fire stingers that hurt the player.
    [Fact]
    public void QueenWaspShootsOnItsAnimationEvent()
    {
        Build((EnemyType.QueenWasp, WaspPrefab()));
        var wasp = (QueenWaspBehavior)StageController.EnemiesSpawner.Spawn(EnemyType.QueenWasp, null, true, 1).Single();
        Set(wasp, "speed", 0f);

        Host.Run(3.1f);
        var animator = wasp.GetComponentInChildren<Animator>();
        Assert.True(animator.IsTriggerSet(Animator.StringToHash("Shoot")));
        animator.gameObject.SendMessage("Shoot");
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<WaspProjectileBehavior>().Length);

        // Only the middle stinger flies at the player.
        Host.Run(2f);
        Assert.Equal(90f, UnityEngine.Object.FindObjectOfType<HealthbarBehavior>().Health);
    }

    // Job 52: colliders are outlined while the global switch is on and the enemy lives.
    [Fact]
    public void ColliderVisualizerOutlinesLivingEnemies()
    {
        var prefab = EnemyPrefab<EnemyBehavior>("Enemy");
        prefab.AddComponent<EnemyColliderVisualizer>();
        Build((EnemyType.Regular, prefab));
        var enemy = StageController.EnemiesSpawner.Spawn(EnemyType.Regular, null, false, 1).Single();
        var line = enemy.GetComponent<LineRenderer>();
        try
        {
            Host.Step();
            Assert.False(line.enabled);

            EnemyColliderVisualizer.SetGlobalVisualizationEnabled(true);
            Host.Run(0.3f);
            Assert.True(line.enabled);
            Assert.Equal(32, line.positionCount);
            Assert.Equal(0.5f, Vector3.Distance(line.GetPosition(8), enemy.transform.position), 3);

            // The offset is scaled with the enemy, which flips to face the player.
            enemy.GetComponent<CircleCollider2D>().offset = new Vector2(0.5f, 0);
            enemy.transform.localScale = new Vector3(-2, 2, 1);
            Host.Step();
            var center = enemy.transform.position + new Vector3(0.5f * enemy.transform.localScale.x, 0, 0);
            Assert.Equal(1f, Vector3.Distance(line.GetPosition(8), center), 3);

            enemy.GetType().GetMethod("Die", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(enemy, new object[] { true });
            Host.Step();
            Assert.False(line.enabled);
        }
        finally { EnemyColliderVisualizer.SetGlobalVisualizationEnabled(false); }
    }

    // Job 53: the follower keeps its offset from the player, and stays put when there is none.
    [Fact]
    public void FollowerFollowsThePlayer()
    {
        Build();
        var follower = Set(new GameObject("Shadow").AddComponent<FollowPlayerBehavior>(), "offset", new Vector3(0, -1, 0));
        player.transform.position = new Vector3(3, 4, 0);
        Host.Step();
        Assert.Equal(new Vector3(3, 3, 0), follower.transform.position);

        UnityEngine.Object.Destroy(player.gameObject);
        Host.Step();
        Assert.Equal(new Vector3(3, 3, 0), follower.transform.position);
    }

    // Job 48: XP fills the bar; enough XP raises the level, shows "Lv N" and fires onXpLevelChanged once per level.
    [Fact]
    public void ExperienceFillsTheBarAndRaisesTheLevel()
    {
        Build();
        var levels = new List<int>();
        experience.onXpLevelChanged += levels.Add;
        Assert.Equal("Lv 1", xpLevelText.text);

        experience.AddXP(5);
        Assert.Equal(100f, xpMask.padding.z, 3);
        Assert.Empty(levels);

        experience.AddXP(35);
        Assert.Equal(new[] { 2, 3 }, levels);
        Assert.Equal("Lv 3", xpLevelText.text);
        // Past the last level the last requirement repeats: 10 of 20.
        Assert.Equal(100f, xpMask.padding.z, 3);
    }

    // Job 47: a level up opens the abilities window with random cards and pauses the game; a card adds the ability and closes it.
    [Fact]
    public void LevelUpOpensTheWindowAndACardAddsTheAbility()
    {
        Build();
        Assert.False(window.gameObject.activeSelf); // no weapons: the stage starts without the weapon choice
        experience.AddXP(10);
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(3, Cards().Select(c => c.Data).Distinct().Count());

        Host.Run(0.6f);
        // The first card is selected and its ability's icon previewed by the abilities row.
        Assert.Same(Cards()[0].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.NotNull(GameObject.Find("Preview(Clone)"));
        var card = Cards()[1];
        var type = card.Data.AbilityType;
        var fading = new GameObject("Fading").AddComponent<CanvasGroup>();
        fading.alpha = 0.25f;
        EventSystem.current.Click(card.gameObject);
        Assert.True(StageController.AbilityManager.IsAbilityAquired(type));
        Assert.Null(GameObject.Find("Preview(Clone)"));
        Assert.Equal(0.25f, fading.alpha); // clearing the preview leaves other fades alone
        Assert.Equal(0, card.Data.Level);

        Host.Run(0.4f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    // Job 47: a stage with weapons starts with the weapon choice, paused; a level up then waits. A card takes the weapon, and time runs.
    [Fact]
    public void TheStageStartsWithTheWeaponChoice()
    {
        weapons = 2;
        Build();
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(GameObject.Find("Weapon Select"));
        Assert.Equal(new[] { abilities[0], abilities[1] }, Cards().Select(c => c.Data).OrderBy(a => a.Title));
        experience.AddXP(10);
        Assert.Null(GameObject.Find("Level Up"));

        Host.Run(0.6f);
        var weapon = Cards()[0].Data;
        EventSystem.current.Click(Cards()[0].gameObject);
        Host.Run(0.4f);
        Assert.True(StageController.AbilityManager.IsAbilityAquired(weapon.AbilityType));
        Assert.NotNull(GameObject.Find("Level Up"));
        Host.Run(0.6f);
        EventSystem.current.Click(skip.gameObject);
        Host.Run(0.4f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    // Job 47: a card of an ability already taken levels it up; at its last level it is offered no more.
    [Fact]
    public void ACardOfATakenAbilityLevelsItUp()
    {
        Build();
        foreach (var a in abilities) StageController.AbilityManager.AddAbility(a, 0);
        experience.AddXP(10);
        Host.Run(0.6f);
        var chosen = Cards()[0].Data;
        EventSystem.current.Click(Cards()[0].gameObject);

        Assert.Equal(1, GameController.SaveManager.GetSave<AbilitiesSave>("Abilities Save").GetAbilityLevel(chosen.AbilityType));
        Assert.DoesNotContain(chosen, StageController.AbilityManager.GetRandomLevelUpAbilities(4));
    }

    // Job 47: reroll deals new cards and skip closes the window; together they have 3 uses per stage.
    [Fact]
    public void RerollAndSkipUseUpTheirCount()
    {
        Build();
        experience.AddXP(10);
        Host.Run(0.6f);
        EventSystem.current.Click(reroll.gameObject);
        Assert.Equal("残り: 2", remainingText.text);
        Host.Run(0.6f);
        Assert.Equal(3, Cards().Count);
        EventSystem.current.Click(skip.gameObject);
        Host.Run(0.4f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain(abilities, a => StageController.AbilityManager.IsAbilityAquired(a.AbilityType));

        experience.AddXP(20);
        Host.Run(0.6f);
        EventSystem.current.Click(skip.gameObject);
        Host.Run(0.4f);
        experience.AddXP(20);
        Host.Run(0.6f);
        Assert.Equal("残り: 0", remainingText.text);
        Assert.False(reroll.interactable);
        Assert.False(skip.interactable);
    }

    // The player: hits go to the healthbar and raise OnPlayerTakeDamage; invincibility blocks them; death fires once.
    [Fact]
    public void PlayerTakesDamageAndDiesOnce()
    {
        Build();
        int hits = 0, deaths = 0;
        UnityEngine.Events.UnityAction onHit = () => hits++;
        CharacterBehavior.OnPlayerTakeDamage.AddListener(onHit);
        player.onPlayerDied += () => deaths++;
        var healthbar = UnityEngine.Object.FindObjectOfType<HealthbarBehavior>();
        try
        {
            Set(player, "invincible", true);
            player.TakeDamage(30);
            Assert.Equal(100f, healthbar.Health);

            Set(player, "invincible", false);
            player.TakeDamage(30);
            Assert.Equal((70f, 1, 0), (healthbar.Health, hits, deaths));
            player.TakeDamage(100);
            player.TakeDamage(100);
            Assert.Equal((0f, true, 2, 1), (healthbar.Health, healthbar.IsZero, hits, deaths));
        }
        finally { CharacterBehavior.OnPlayerTakeDamage.RemoveListener(onHit); }
    }

    // The field: inside its rectangle, less the inset only when asked. A kind without a prefab spawns nothing.
    [Fact]
    public void FieldInsetAndSpawnerWithoutPrefab()
    {
        Build();
        var field = StageController.FieldManager;
        Assert.True(field.ValidatePosition(new Vector2(9.5f, -10f), new Vector2(1, 2), false));
        Assert.False(field.ValidatePosition(new Vector2(9.5f, 0), new Vector2(1, 2), true));
        Assert.True(field.ValidatePosition(new Vector2(9f, -8f), new Vector2(1, 2), true));
        Assert.False(field.ValidatePosition(new Vector2(0, 10.1f), Vector2.zero, false));

        Assert.Empty(StageController.EnemiesSpawner.Spawn(EnemyType.Charger, null, false, 2));
        Assert.True(Logged(LogType.Error, "no prefab for Charger"));
    }

    // Offers: abilities not taken or below their last level; endgame ones only fill up; weapons are active abilities not taken.
    [Fact]
    public void AbilityOffersFollowLevelsAndKinds()
    {
        weapons = 2;
        Build();
        Set(abilities[3], "isEndgameAbility", true);
        var manager = StageController.AbilityManager;
        Assert.Equal(3, manager.GetRandomLevelUpAbilities(5).Count(a => !a.IsEndgameAbility));
        Assert.Equal(4, manager.GetRandomLevelUpAbilities(5).Count);

        manager.AddAbility(abilities[0], 1);
        manager.AddAbility(abilities[2], 0);
        Assert.True(manager.IsAbilityAquired(abilities[2].AbilityType));
        var offers = manager.GetRandomLevelUpAbilities(2);
        Assert.Equal(new[] { abilities[1], abilities[2] }, offers.OrderBy(a => a.Title));
        Assert.Equal(new[] { abilities[1] }, manager.GetRandomWeaponAbilities(3));
    }
}
