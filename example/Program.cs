// The engine's part of the game, as Unity's player would do it: registers the scenes, loads Main, then reads
// the player's commands from standard input, one a line, until the input ends or the game quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.Boot();
        var player = new Player();
        player.Run("scene Main");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            player.Run(line);
        Engine.Shutdown();
    }
}
