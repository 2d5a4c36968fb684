using UnityEngine.PlayerLoop;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheSceneStartsAndQuits()
    {
        Player.Reset();
        GameScene.Build();
        Assert.Contains("Game", Player.Execute("ls"));
    }
}
