using System;
using System.IO;
using UnityEngine.PlayerLoop;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewGameStartsCleanlyWithTheStarterGarden()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
        var stderr = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            Player.Reset();
            GameScene.Build();
            string scene = Player.Execute("ls");
            Player.Execute("wait 5");

            Assert.Contains("ORNAMENT_Fence(Clone)", scene);
            Assert.Contains("MushRoom_003", scene);
            Assert.Equal(200, GameManager.Instance.coins);
            Assert.Equal("GARDEN_1", SaveManager.Instance.gameData.currentGarden);
            // The stand-in logs every exception a script throws as "Exception: ..." on stderr.
            Assert.DoesNotContain("Exception:", log.ToString());
            Player.Execute("quit");
        }
        finally
        {
            Console.SetError(stderr);
        }
    }
}
