using System;
using System.IO;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;

// The stand-in's scene is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the stand-in game as the program does, with one save folder for the whole run.</summary>
static class Play
{
    internal static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "mods-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("SAVE_DIR", SaveDir);
        Application.persistentDataPath = SaveDir;
        Directory.CreateDirectory(SaveDir);
    }

    /// <summary>A new start of the program; fresh removes the saves first.</summary>
    internal static Game Start(bool fresh = true, params string[] vehicleMods)
    {
        if (fresh) foreach (var f in Directory.GetFiles(SaveDir)) File.Delete(f);
        return new Game(vehicleMods);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    internal static string Type(this Game game, params string[] lines)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { foreach (var line in lines) game.Run(line); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    internal static GameObject Find(string path) => Game.Find(path);
    internal static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>A global PlayMaker variable's value, as the game shows it.</summary>
    internal static string Var(this Game game, string name) => game.Type($"var {name}").Trim().Split(" = ", 2)[1];
}
