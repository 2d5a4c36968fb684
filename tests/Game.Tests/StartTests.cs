using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void ANewGameStartsWithTheStarterGardenAnd200Coins()
    {
        string scene = Do("ls", "wait 5");

        Assert.Contains("ORNAMENT_Fence(Clone)", scene);
        Assert.Contains("MushRoom_003", scene);
        Assert.Equal(200, GameManager.Instance.coins);
        Assert.Equal("GARDEN_1", SaveManager.Instance.gameData.currentGarden);
    }
}
