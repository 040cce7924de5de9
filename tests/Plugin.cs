using System.IO;
using BepInEx;
using ConfigManager.UI.InteractiveValues;
using HarmonyLib;
using Obeliskial_Options;
using UnityEngine;
using Xunit;

// The plug-in and the stand-ins share static state, as in one game process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Plugin
    {
        // Starts the plug-in as the loader does, on a new game folder whose .cfg holds the given
        // lines, after the config manager's assembly is loaded; patches of an earlier start go first.
        internal static string Start(string cfg = "")
        {
            typeof(InteractiveValueList).Assembly.GetTypes();
            new Harmony(Options.GUID).UnpatchAll(Options.GUID);
            Paths.ConfigPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "BepInEx", "config");
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(Path.Combine(Paths.ConfigPath, Options.GUID + ".cfg"), cfg);
            new GameObject("BepInEx_Manager").AddComponent<Options>();
            return Paths.ConfigPath;
        }
    }
}
