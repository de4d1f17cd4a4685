using System;
using UnityEngine;

/// <summary>
/// The start: registers the game's two scenes and runs them in the engine stand-in's player, one
/// command a line from standard input. The first argument names the scene to open first.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Player.Run(Console.In, args.Length > 0 ? args[0] : Scenes.MainMenu);
    }
}
