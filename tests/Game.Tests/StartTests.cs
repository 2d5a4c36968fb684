/*
 * Runs Program.Main on two scripted input lines and captures its output, then checks the exit
 * code, the listing, the clock and the save that ending input writes.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheStartCommandPlaysTheTypedCommandsAndTheEndOfInputQuitsWithCode0()
    {
        Do("quit");
        // The quit above saves, so deleting the file afterwards means the last assertion passes
        // only if Main writes a new save.
        File.Delete(SaveManager.CurrentSavePath);
        Player.Reset();
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var printed = new StringWriter();
        Console.SetIn(new StringReader("ls\nwait 5\n"));
        Console.SetOut(printed);
        int code;
        try
        {
            code = Program.Main();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }

        Assert.Equal(0, code);
        Assert.Contains("\n      ORNAMENT_Fence(Clone) (", printed.ToString());
        Assert.InRange(Time.time, 5f, 5.1f);
        // The end of input quits as `quit` does: the game saves.
        Assert.True(File.Exists(SaveManager.CurrentSavePath));
    }
}
