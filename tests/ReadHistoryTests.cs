/*
 * Drives the global read history through the test host. A scene load makes
 * GlobalReadHistory.Instance available, CheckScenario rows run through a command engine query it,
 * and Restart followed by another load shows what a fresh history reads back.
 */
using TS.ReadHistory;
using UnityEngine;
using Xunit;

/// <summary>The read history: created at the first scene load, asked by CheckScenario rows, kept across runs.</summary>
public class ReadHistoryTests : CommandTest
{
    static void LoadTitle()
    {
        Host.RegisterScene("Title", () => { });
        Host.LoadScene("Title");
    }

    [Fact]
    public void CheckScenarioWritesWhetherTheKeyWasRead()
    {
        LoadTitle();
        // The key is the four CheckScenario arguments joined by '|', with the third one resolved
        // from the named parameter's value L_1, so the first row finds it marked.
        GlobalReadHistory.Instance.MarkRead("bg|t1|L_1|h");
        var engine = Engine("既読,Bool,False", "既読数,Int,5", "今のラベル,String,L_1");
        Row(engine, "CheckScenario", "bg", "t1", "今のラベル", "h", "既読");
        Assert.True(B(engine, "既読"));
        Row(engine, "CheckScenario", "bg", "t2", "今のラベル", "h", "既読数");
        // t2 was never marked, so the Int parameter is overwritten with 0 instead of keeping its
        // starting 5.
        Assert.Equal(0, I(engine, "既読数"));
    }

    [Fact]
    public void CheckScenarioWithoutAReturnParamLogsAnErrorAndIsNotDispatchedFurther()
    {
        LoadTitle();
        var engine = Engine();
        Row(engine, "CheckScenario", "bg", "t1", "L", "h", "");
        Assert.True(Logged(LogType.Error, "Return param name is empty"));
        // No warning with this text may follow, so a row that fails inside CheckScenario is not
        // handed on to further dispatch.
        Assert.False(Logged(LogType.Warning, "未登録のコマンド"));
    }

    [Fact]
    public void ReadKeysAreReadBackByANewHistoryAfterARestartAndClearAllIsKept()
    {
        LoadTitle();
        GlobalReadHistory.Instance.MarkRead("a|b|c|d");
        // The running history is dropped, so the key can only come back from what MarkRead stored.
        Restart();
        LoadTitle();
        Assert.True(GlobalReadHistory.Instance.IsRead("a|b|c|d"));
        // ClearAll has to reach the stored data as well, since after the next restart the key
        // reads as unread.
        GlobalReadHistory.Instance.ClearAll();
        Restart();
        LoadTitle();
        Assert.False(GlobalReadHistory.Instance.IsRead("a|b|c|d"));
    }
}
