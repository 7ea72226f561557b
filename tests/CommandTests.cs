/*
 * Runs one passing case per SendMessage command and supplies the character sheets the command
 * tests share. Engine flattens single rows and whole row arrays (from Ch, NoHumanAttackParams or
 * VisitorParams) into one list for MakeEngine; an argument that is neither a string nor a string
 * array fails the cast. Each test then sends a command with Row and reads the results back through
 * I, B and S.
 */
using System.Linq;
using Utage;
using Xunit;

/// <summary>Engines with characters' parameters, and short reads of the parameters.</summary>
public abstract class CommandTest : HostTest
{
    /// <summary>Rows may be "Label,Type,Value" strings or arrays of them (see Ch).</summary>
    protected static AdvEngine Engine(params object[] rows) =>
        MakeEngine(rows.SelectMany(r => r as string[] ?? new[] { (string)r }).ToArray());

    /// <summary>The C{id}_ parameters a character sheet holds.</summary>
    protected static string[] Ch(int id, bool staying, bool youkai = false, bool alive = true) => new[]
    {
        $"C{id}_宿泊中フラグ,Bool,{staying}", $"C{id}_人外フラグ,Bool,{youkai}", $"C{id}_生存フラグ,Bool,{alive}",
        $"C{id}_追放済みフラグ,Bool,False", $"C{id}_失踪済みフラグ,Bool,False", $"C{id}_登場済みフラグ,Bool,False",
        $"C{id}_性別_男性,Bool,False", $"C{id}_部屋番号,Int,0", $"C{id}_名前,String,N{id}",
    };

    /// <summary>
    /// Counts start at one human and one non-human lodged, so a test can see a removal bring its
    /// count to 0.
    /// </summary>
    protected static readonly string[] NoHumanAttackParams =
    {
        "攻撃発生フラグ,Bool,False", "攻撃未発生フラグ,Bool,False", "失踪者の名前,String,", "失踪者人数,Int,0",
        "宿泊人数_人間,Int,1", "宿泊人数_人外,Int,1",
    };

    /// <summary>
    /// A day-3 C0 visitor sheet with 役割名 set to 医者. Each check pair starts as not matching and
    /// already done, so resetkensa must flip all eight values.
    /// </summary>
    protected static readonly string[] VisitorParams = new[]
    {
        "現在日,Int,3", "本日来訪者数,Int,0", "役割名,String,医者", "C0_役割,String,", "C0_初登場日,Int,0", "C0_最終会話日,Int,0",
        "C0_擬態中フラグ,Bool,False", "C0_宿泊順カウンター,Int,0", "宿泊順_次番号,Int,0",
    }.Concat(Ch(0, false)).Concat(Enumerable.Range(1, 4).SelectMany(k => new[] { $"C0_検査{k}_該当,Bool,False", $"C0_検査{k}_実行済み,Bool,True" })).ToArray();

    /// <summary>
    /// Typed reads of one parameter from engine.Param.
    /// </summary>
    protected static int I(AdvEngine e, string key) => e.Param.GetParameterInt(key);
    protected static bool B(AdvEngine e, string key) => e.Param.GetParameterBoolean(key);
    protected static string S(AdvEngine e, string key) => e.Param.GetParameterString(key);
}

/// <summary>One test per SendMessage command: the row goes through the engine to AdvCommandManager.</summary>
public class CommandTests : CommandTest
{
    [Fact]
    public void JumpBuildsTheLabelFromIntsAndIntParams()
    {
        var engine = MakeEngine("nn,Int,7");
        // Numbers stay as written and nn resolves to its value 7, all joined by underscores after
        // Sub_, giving Sub_1017_1_1_7.
        Row(engine, "Jump", "1017", "1", "1", "nn");
        Assert.Equal("Sub_1017_1_1_7", engine.ScenarioPlayer.CurrentThread.ScenarioLabel);
    }

    [Fact]
    public void SubCallJumpsIntoTheSubroutineAndEndSubReturns()
    {
        var engine = MakeEngine("n,Int,9");
        // The label must be registered for the call to succeed, and starting at Main gives EndSub
        // a place to return to. n gives 9, the call pushes depth 1, and EndSub pops back to 0.
        engine.DataManager.AddScenarioLabel("Sub_0_9");
        engine.JumpScenario("Main");
        Row(engine, "SubCall", "0", "n");
        Assert.Equal("Sub_0_9", engine.ScenarioPlayer.CurrentThread.ScenarioLabel);
        Assert.Equal(1, engine.ScenarioPlayer.CurrentThread.JumpManager.SubroutineDepth);
        Row(engine, "EndSub");
        Assert.Equal("Main", engine.ScenarioPlayer.CurrentThread.ScenarioLabel);
        Assert.Equal(0, engine.ScenarioPlayer.CurrentThread.JumpManager.SubroutineDepth);
    }

    [Fact]
    public void IncItemCountAddsToTheSlotAndSetsTheRecentItemParams()
    {
        var engine = Engine("アイテム3_所持数,Int,1", "アイテム3_名前,String,薬", "直近アイテム_スロット,Int,0",
            "直近アイテム_名前,String,", "直近アイテム_変更後所持数,Int,0", "直近アイテム_ポップアップ,Bool,False");
        // Slot 3 goes from 1 to 3. The recent-item parameters then take the slot, its name from
        // アイテム3_名前, the new count and the popup flag.
        Row(engine, "IncItemCount", "3", "2");
        Assert.Equal(3, I(engine, "アイテム3_所持数"));
        Assert.Equal(3, I(engine, "直近アイテム_スロット"));
        Assert.Equal("薬", S(engine, "直近アイテム_名前"));
        Assert.Equal(3, I(engine, "直近アイテム_変更後所持数"));
        Assert.True(B(engine, "直近アイテム_ポップアップ"));
    }

    [Fact]
    public void TalkStartMarksTheCharacterAndDailyCloseCountsTheTalk()
    {
        var engine = Engine("現在キャラID,Int,2", "現在日,Int,5", "C2_本日会話済み,Bool,False", "C2_会話回数,Int,0",
            "C2_最終会話日,Int,0", "C0_本日会話済み,Bool,False", "C0_会話回数,Int,0", "C0_最終会話日,Int,0");
        // Current id 2 marks C2 and its mirror C0 as talked today and stamps C0 with day 5.
        // DailyClose then adds one talk to each and clears C2's flag.
        Row(engine, "Talk", "Start");
        Assert.True(B(engine, "C2_本日会話済み"));
        Assert.True(B(engine, "C0_本日会話済み"));
        Assert.Equal(5, I(engine, "C0_最終会話日"));
        Row(engine, "Talk", "DailyClose");
        Assert.Equal(1, I(engine, "C2_会話回数"));
        Assert.Equal(1, I(engine, "C0_会話回数"));
        Assert.False(B(engine, "C2_本日会話済み"));
    }

    [Fact]
    public void ActiveCharMirrorLoadsIntoC0AndSavesOnlyTheTwoWayParams()
    {
        var engine = Engine("C3_名前,String,A", "C3_疑惑値,Int,4", "C0_名前,String,", "C0_疑惑値,Int,0");
        // Load takes C3 and Save takes a bare 3. Both C0 values change before Save, but only
        // C0_疑惑値 (7) is written back; C3's name stays A.
        Row(engine, "ActiveCharMirror", "Load", "C3");
        Assert.Equal("A", S(engine, "C0_名前"));
        Assert.Equal(4, I(engine, "C0_疑惑値"));
        engine.Param.SetParameterInt("C0_疑惑値", 7);
        engine.Param.SetParameterString("C0_名前", "B");
        Row(engine, "ActiveCharMirror", "Save", "3");
        Assert.Equal(7, I(engine, "C3_疑惑値"));
        Assert.Equal("A", S(engine, "C3_名前"));
    }

    [Fact]
    public void AddAllCharacterLodgesTheChosenCharactersGivesRoomsAndCounts()
    {
        var engine = Engine(Ch(1, false, youkai: true), Ch(2, false), Ch(3, false, alive: false), Ch(4, false),
            "宿泊人数_人間,Int,0", "宿泊人数_人外,Int,0");
        // C1 (non-human) and C3 (dead) are filtered out. RESETROOM numbers C2 and C4 from 1 in id
        // order, and the counts become 2 and 0.
        Row(engine, "AddAllCharacter", "ONLYHUMANS;IGNOREDEAD;RESETROOM");
        Assert.False(B(engine, "C1_宿泊中フラグ"));
        Assert.True(B(engine, "C2_宿泊中フラグ") && B(engine, "C2_登場済みフラグ"));
        Assert.False(B(engine, "C3_宿泊中フラグ"));
        Assert.Equal(new[] { 1, 2 }, new[] { I(engine, "C2_部屋番号"), I(engine, "C4_部屋番号") });
        Assert.Equal(2, I(engine, "宿泊人数_人間"));
        Assert.Equal(0, I(engine, "宿泊人数_人外"));
    }

    [Fact]
    public void SetCountCountsStayingHumansAndNonHumans()
    {
        // Both counts start at 9, so the results of 1 and 1 show a recount, not an addition. The
        // unlodged C3 is not counted.
        var engine = Engine(Ch(1, true), Ch(2, true, youkai: true), Ch(3, false), "宿泊人数_人間,Int,9", "宿泊人数_人外,Int,9");
        Row(engine, "SetCount");
        Assert.Equal(1, I(engine, "宿泊人数_人間"));
        Assert.Equal(1, I(engine, "宿泊人数_人外"));
    }

    [Fact]
    public void RandomAttackTakesTheOnlyStayingCharacter()
    {
        var engine = Engine(Ch(1, false), Ch(2, true), "連行者ID,Int,0");
        // C2 is the only lodged character, so the random pick is fixed.
        Row(engine, "RandomAttack");
        Assert.Equal(2, I(engine, "連行者ID"));
        Assert.True(B(engine, "C2_失踪済みフラグ"));
        Assert.False(B(engine, "C2_宿泊中フラグ"));
    }

    [Fact]
    public void NoHumanAttackMakesAStayingHumanMissing()
    {
        var engine = Engine(Ch(1, true), Ch(2, true, youkai: true), NoHumanAttackParams);
        // At chance:100 the only staying human, C1, is taken. It becomes missing and unlodged, its
        // name and a count of 1 are written, and the human count falls from 1 to 0. The non-human
        // C2 is untouched.
        Row(engine, "NoHumanAttack", "max:2", "chance:100");
        Assert.True(B(engine, "C1_失踪済みフラグ"));
        Assert.False(B(engine, "C1_宿泊中フラグ"));
        Assert.False(B(engine, "C2_失踪済みフラグ"));
        Assert.Equal("N1", S(engine, "失踪者の名前"));
        Assert.Equal(1, I(engine, "失踪者人数"));
        Assert.Equal(0, I(engine, "宿泊人数_人間"));
        Assert.True(B(engine, "攻撃発生フラグ") && !B(engine, "攻撃未発生フラグ"));
    }

    [Fact]
    public void NoHumanFullClearClearsAllStayingNonHumansWhenNoHumanStays()
    {
        var engine = Engine(Ch(1, false), Ch(2, true, youkai: true), Ch(3, true, youkai: true), NoHumanAttackParams);
        // No human is lodged, so both non-humans are cleared. The label_fullclear text is written
        // to 失踪者の名前 in place of a single name.
        Row(engine, "NoHumanFullClear", "chance:100", "label_fullclear:全員退去");
        Assert.True(B(engine, "C2_失踪済みフラグ") && B(engine, "C3_失踪済みフラグ"));
        Assert.False(B(engine, "C2_宿泊中フラグ") || B(engine, "C3_宿泊中フラグ"));
        Assert.Equal("全員退去", S(engine, "失踪者の名前"));
        Assert.Equal(0, I(engine, "宿泊人数_人外"));
        Assert.True(B(engine, "攻撃発生フラグ"));
    }

    [Fact]
    public void ExitOrderCountsUpNumbersTheCharactersWhoLeft()
    {
        var engine = Engine(Ch(1, false), Ch(2, false), Ch(3, true), Ch(4, false), "退場順_次番号,Int,0",
            "C1_退場順カウンター,Int,0", "C2_退場順カウンター,Int,0", "C3_退場順カウンター,Int,0", "C4_退場順カウンター,Int,5");
        engine.Param.SetParameterBoolean("C1_追放済みフラグ", true);
        engine.Param.SetParameterBoolean("C2_失踪済みフラグ", true);
        engine.Param.SetParameterBoolean("C4_追放済みフラグ", true);
        // C4 already holds 5, and numbering continues after it. C1 (exiled) gets 6, C2 (missing)
        // gets 7, the lodged C3 keeps 0, and the next number becomes 8 though it began at 0.
        Row(engine, "ExitOrder", "CountsUp");
        Assert.Equal(new[] { 6, 7, 0, 5 }, Enumerable.Range(1, 4).Select(i => I(engine, $"C{i}_退場順カウンター")));
        Assert.Equal(8, I(engine, "退場順_次番号"));
    }

    [Fact]
    public void CharacterNewDayMovesEachCharacterToANewPlace()
    {
        var engine = Engine("C1_配置される場所,String,2,4", "C1_現在の場所,Int,2", "C1_前日の場所,Int,0");
        // The place list is 2,4 and C1 stands at 2. norepeat rules out 2, so 4 is the only choice,
        // and range:1-1 limits the day to C1.
        Row(engine, "CharacterNewDay", "mode:perchar", "norepeat:true", "range:1-1");
        Assert.Equal(4, I(engine, "C1_現在の場所"));
        Assert.Equal(2, I(engine, "C1_前日の場所"));
    }

    [Fact]
    public void SetVisitIdPicksTheOnlyCharacterFreeToVisit()
    {
        var engine = Engine(Ch(1, false, alive: false), Ch(2, true), Ch(3, false), Ch(4, false),
            "C4_来訪禁止フラグ,Bool,True", "現在キャラID,Int,0", "直近来訪キャラID,Int,0");
        // Of ids 1 to 4, C1 is dead, C2 is lodged and C4 is barred by 来訪禁止フラグ, which leaves only
        // C3.
        Row(engine, "SetVisitId", "1", "4");
        Assert.Equal(3, I(engine, "現在キャラID"));
        Assert.Equal(3, I(engine, "直近来訪キャラID"));
    }

    [Fact]
    public void VisitorSetupSetsUpTheC0Visitor()
    {
        var engine = Engine(VisitorParams);
        // Demon makes C0 a disguised non-human that has appeared. 役割名 names the parameter whose
        // value 医者 becomes the role, and resetkensa resets the checks. The first day is 現在日 (3),
        // and the visitor count rises to 1.
        Row(engine, "VisitorSetup", "Demon", "", "役割名", "resetkensa");
        Assert.True(B(engine, "C0_人外フラグ") && B(engine, "C0_擬態中フラグ") && B(engine, "C0_登場済みフラグ"));
        Assert.True(Enumerable.Range(1, 4).All(k => B(engine, $"C0_検査{k}_該当") && !B(engine, $"C0_検査{k}_実行済み")));
        Assert.Equal("医者", S(engine, "C0_役割"));
        Assert.Equal(3, I(engine, "C0_初登場日"));
        Assert.Equal(1, I(engine, "本日来訪者数"));
        // CountsUp gives C0 stay-order number 1 and moves the next number to 2.
        Row(engine, "VisitorSetup", "CountsUp");
        Assert.Equal(1, I(engine, "C0_宿泊順カウンター"));
        Assert.Equal(2, I(engine, "宿泊順_次番号"));
    }
}
