using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void PoolSceneSpawnsADuckAfterTwoMinutes()
    {
        PoolScene scene = Pool();
        Assert.Single(scene.General.Ducks);
        EngineHost.Run(125f);
        Assert.Equal(2, scene.General.Ducks.Count);
        Assert.Equal("2", scene.Counter.text);
    }
}
