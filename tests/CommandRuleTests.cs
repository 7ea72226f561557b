/*
 * Sends command rows that lack, misname or cannot resolve their arguments, and checks that each
 * handler logs the expected message at the expected level and leaves the parameters, jump history
 * and scenario thread as they were. The same helpers also pin down clamping, option parsing, dry
 * runs and zero chances.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths the command handlers rest on.</summary>
public class CommandRuleTests : CommandTest
{
    [Fact]
    public void JumpWithAnEmptyArgumentOrAnUnknownParamLogsAnErrorAndStays()
    {
        var engine = MakeEngine();
        Row(engine, "Jump", "", "1");
        Assert.True(Logged(LogType.Error, "[Jump] 引数不足"));
        // 'nope' is neither a number nor a defined Int parameter, so the label cannot be built and
        // no jump is recorded.
        Row(engine, "Jump", "1017", "nope");
        Assert.True(Logged(LogType.Error, "'nope' を Int として解決できませんでした"));
        Assert.Empty(engine.JumpHistory);
    }

    [Fact]
    public void SubCallToALabelTheScenarioLacksDoesNotCall()
    {
        // Sub_0_9 is never registered with AddScenarioLabel, so the call must leave the thread on
        // Main without pushing a subroutine level.
        var engine = MakeEngine();
        engine.JumpScenario("Main");
        Row(engine, "SubCall", "0", "9");
        Assert.True(Logged(LogType.Error, "ラベル 'Sub_0_9' が見つかりません"));
        Assert.Equal("Main", engine.ScenarioPlayer.CurrentThread.ScenarioLabel);
        Assert.Equal(0, engine.ScenarioPlayer.CurrentThread.JumpManager.SubroutineDepth);
    }

    [Fact]
    public void AnUnknownCommandOrSubcommandIsReported()
    {
        var engine = MakeEngine();
        // An unregistered command only warns, while a known command with an unknown subcommand is
        // an error.
        Row(engine, "NoSuchCommand");
        Assert.True(Logged(LogType.Warning, "未登録のコマンド: NoSuchCommand"));
        Row(engine, "Talk", "Dance");
        Assert.True(Logged(LogType.Error, "[Talk] Unknown subcommand: Dance"));
    }

    [Fact]
    public void EmptyArgumentsChangeNothing()
    {
        var engine = Engine("アイテム1_所持数,Int,1", "C3_疑惑値,Int,4", "C0_疑惑値,Int,0");
        Row(engine, "IncItemCount");
        Assert.True(Logged(LogType.Error, "[IncItemCount] 引数不足"));
        Row(engine, "ActiveCharMirror", "Load", "");
        Assert.True(Logged(LogType.Error, "Arg3(CID) is invalid for Load"));
        Assert.Equal(1, I(engine, "アイテム1_所持数"));
        Assert.Equal(0, I(engine, "C0_疑惑値"));
    }

    [Fact]
    public void ItemCountClampsAtZeroAndTakesARandomRange()
    {
        var engine = Engine("アイテム2_所持数,Int,1", "直近アイテム_実効増減値,Int,0", "直近アイテム_名前,String,");
        // 1 − 5 clamps to 0, and the recorded effective change is the −1 actually applied. With no
        // アイテム2_名前 row, the name falls back to アイテム2.
        Row(engine, "IncItemCount", "2", "-5");
        Assert.Equal(0, I(engine, "アイテム2_所持数"));
        Assert.Equal(-1, I(engine, "直近アイテム_実効増減値"));
        Assert.Equal("アイテム2", S(engine, "直近アイテム_名前"));
        // rand:3:3 has both ends at 3, so the count is fixed at 3.
        Row(engine, "IncItemCount", "2", "rand:3:3");
        Assert.Equal(3, I(engine, "アイテム2_所持数"));
    }

    [Fact]
    public void AddAllCharacterFiltersByKindAndSexAndRoomsHumansFirst()
    {
        var engine = Engine(Ch(0, false, youkai: true), Ch(1, false, youkai: true), Ch(2, false), "宿泊人数_人間,Int,0", "宿泊人数_人外,Int,0");
        engine.Param.SetParameterBoolean("C1_性別_男性", true);
        // Options may be separate arguments or space-separated in one argument. ONLYYOUKAI drops
        // the human C2, ONLYFEMALE drops C1 (made male above), and INCLUDEC0 admits C0.
        Row(engine, "AddAllCharacter", "ONLYYOUKAI", "ONLYFEMALE INCLUDEC0");
        Assert.Equal(new[] { true, false, false }, new[] { B(engine, "C0_宿泊中フラグ"), B(engine, "C1_宿泊中フラグ"), B(engine, "C2_宿泊中フラグ") });
        // Semicolons separate options too. HUMANSFIRST gives the human C2 room 1 ahead of C1, even
        // though C2 has the higher id.
        Row(engine, "AddAllCharacter", "RESETROOM;HUMANSFIRST");
        Assert.Equal(new[] { 2, 1 }, new[] { I(engine, "C1_部屋番号"), I(engine, "C2_部屋番号") });
        Assert.Equal(1, I(engine, "宿泊人数_人外"));
    }

    [Fact]
    public void CharacterNewDayGlobalDrawsFromTheSharedPool()
    {
        var engine = Engine("キャラ配置場所,String,6", "C1_現在の場所,Int,2", "C1_前日の場所,Int,0", "C2_現在の場所,Int,3");
        // The shared キャラ配置場所 pool holds only 6, so both characters land there and C1's old place 2
        // becomes its previous place.
        Row(engine, "CharacterNewDay", "global", "range:C1-C2");
        Assert.Equal(new[] { 6, 6, 2 }, new[] { I(engine, "C1_現在の場所"), I(engine, "C2_現在の場所"), I(engine, "C1_前日の場所") });
    }

    [Fact]
    public void DryRunChangesNoCharacter()
    {
        var engine = Engine(Ch(1, false), Ch(2, true), Ch(3, true, youkai: true), NoHumanAttackParams,
            "C2_配置される場所,String,5", "C2_現在の場所,Int,1");
        // Each dry run must leave flags and places as they were. NoHumanAttack still writes the
        // name of the character it would take, N2.
        Row(engine, "AddAllCharacter", "DRYRUN");
        Assert.False(B(engine, "C1_宿泊中フラグ"));
        Row(engine, "NoHumanAttack", "dryrun:true");
        Assert.Equal("N2", S(engine, "失踪者の名前"));
        Assert.True(B(engine, "C2_宿泊中フラグ") && !B(engine, "C2_失踪済みフラグ"));
        Row(engine, "CharacterNewDay", "dryrun:true");
        Assert.Equal(1, I(engine, "C2_現在の場所"));
        engine.Param.SetParameterBoolean("C2_宿泊中フラグ", false);
        Row(engine, "NoHumanFullClear", "dryrun:true");
        Assert.True(B(engine, "C3_宿泊中フラグ"));
        Assert.True(Logged(LogType.Log, "[NoHumanFullClear] DRYRUN"));
    }

    [Fact]
    public void ChanceZeroNeverAttacksAndAutoVisitorFollowsTheChance()
    {
        // Only chances 0 and 100 give fixed outcomes. At 0 nobody is taken, and VisitorSetup Auto
        // reads its second argument as the chance of a non-human C0.
        var engine = Engine(Ch(1, true), Ch(2, true, youkai: true), NoHumanAttackParams, VisitorParams);
        Row(engine, "NoHumanAttack", "chance:0");
        Assert.True(B(engine, "C1_宿泊中フラグ") && B(engine, "攻撃未発生フラグ"));
        engine.Param.SetParameterBoolean("C1_宿泊中フラグ", false);
        Row(engine, "NoHumanFullClear", "chance:0");
        Assert.True(B(engine, "C2_宿泊中フラグ") && !B(engine, "攻撃発生フラグ"));
        Row(engine, "VisitorSetup", "Auto", "0");
        Assert.False(B(engine, "C0_人外フラグ"));
        Row(engine, "VisitorSetup", "Auto", "100");
        Assert.True(B(engine, "C0_人外フラグ"));
    }

    [Fact]
    public void WithNoCandidateNobodyIsTaken()
    {
        var engine = Engine(Ch(1, false), Ch(2, true, youkai: true), Ch(3, true), NoHumanAttackParams,
            "連行者ID,Int,0", "現在キャラID,Int,0", "直近来訪キャラID,Int,7");
        // Making C3, the only staying human, dead leaves no one to take. The full clear that
        // follows also keeps C2 lodged.
        engine.Param.SetParameterBoolean("C3_生存フラグ", false);
        Row(engine, "NoHumanAttack");
        Assert.True(B(engine, "攻撃未発生フラグ") && B(engine, "C3_宿泊中フラグ"));
        Row(engine, "NoHumanFullClear");
        Assert.True(B(engine, "C2_宿泊中フラグ"));
        // Neither id 2 (lodged) nor id 3 (dead) may visit, so the current id becomes −1 and the
        // last visitor keeps 7.
        Row(engine, "SetVisitId", "2", "3");
        Assert.Equal(-1, I(engine, "現在キャラID"));
        Assert.Equal(7, I(engine, "直近来訪キャラID"));
        engine.Param.SetParameterBoolean("C2_宿泊中フラグ", false);
        engine.Param.SetParameterBoolean("C3_宿泊中フラグ", false);
        // With nobody lodged, the taken id is −1.
        Row(engine, "RandomAttack");
        Assert.Equal(-1, I(engine, "連行者ID"));
    }
}
