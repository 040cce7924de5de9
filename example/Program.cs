// The start: does the mod loader's part (and, on the stand-ins, the game's) for a game folder.
// Usage: dotnet run --project example -- <game folder>
using System;
using System.IO;
using BepInEx;
using Obeliskial_Options;
using UnityEngine;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <game folder>");
    return 1;
}
Paths.ConfigPath = Path.Combine(Path.GetFullPath(args[0]), "BepInEx", "config");

// The loader adds the plug-in to a new GameObject; its Awake starts everything.
new GameObject("BepInEx_Manager").AddComponent<Options>();
Console.WriteLine($"settings: {Path.Combine(Paths.ConfigPath, "Obeliskial_Options.cfg")}");
return 0;
