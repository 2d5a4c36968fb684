using System;
using UnityEngine.PlayerLoop;

/// <summary>
/// Starts the game: builds the scene and hands it to the engine's player loop, which reads the
/// typed commands from standard input.
/// </summary>
public static class Program
{
    public static int Main()
    {
        GameScene.Build();
        return Player.Run(Console.In, Console.Out);
    }
}
