using System.IO;
using System.Text;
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
        internal static Options Started;

        // Starts the plug-in as the loader does, on a new game folder whose .cfg holds the given
        // lines and whose lang folder the given packs (UTF-8 with a BOM), after the config
        // manager's assembly is loaded; patches of an earlier start go first. Returns the .cfg.
        internal static string Start(string cfg = "", params (string file, string text)[] packs)
        {
            typeof(InteractiveValueList).Assembly.GetTypes();
            new Harmony(Options.GUID).UnpatchAll(Options.GUID);
            Paths.ConfigPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "BepInEx", "config");
            Directory.CreateDirectory(Paths.ConfigPath);
            string cfgPath = Path.Combine(Paths.ConfigPath, Options.GUID + ".cfg");
            File.WriteAllText(cfgPath, cfg);
            string lang = Path.Combine(Paths.ConfigPath, Options.GUID, "lang");
            if (packs.Length > 0) Directory.CreateDirectory(lang);
            foreach (var (file, text) in packs) File.WriteAllText(Path.Combine(lang, file), text, new UTF8Encoding(true));
            Started = new GameObject("BepInEx_Manager").AddComponent<Options>();
            return File.ReadAllText(cfgPath);
        }
    }
}
