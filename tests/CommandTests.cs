using UnityEngine;
using Xunit;

public class JumpCommandTests : HostTest
{
    [Fact]
    public void JumpBuildsTheLabelFromIntsAndIntParams()
    {
        var engine = MakeEngine("nn,Int,7");
        Row(engine, "Jump", "1017", "1", "1", "nn");
        Assert.Equal("Sub_1017_1_1_7", engine.ScenarioPlayer.CurrentThread.ScenarioLabel);
    }
}
