/*
 * On Awake, this BepInEx plug-in binds its settings in a fixed order and then applies the Harmony
 * patches, unless Disable Patches is set. Loc is initialised first and given the chosen language,
 * so every later description goes through Loc.D as it is bound. The two event settings live in
 * static fields, and the two Enabled properties expose them. ConfigUIDropdownPatch is applied by
 * its own call after PatchAll, and every method this Harmony id ends up patching is logged.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace Obeliskial_Options
{
    // The plug-in the loader starts: binds the settings and applies the Harmony patches.
    [BepInPlugin(GUID, GUID, "1.0.0")]
    public class Options : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID is also the plug-in name, the config file name and the Harmony id, and the
        /// tests find the patches through it.
        /// </summary>
        internal const string GUID = "Obeliskial_Options";

        /// <summary>
        /// Null until Awake runs, so the helpers at the bottom use ?. and drop any message logged
        /// earlier instead of throwing.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// Both entries are null before Awake, so the properties below read false until the
        /// settings are bound.
        /// </summary>
        private static ConfigEntry<bool> alwaysSucceed;
        private static ConfigEntry<bool> alwaysCritSucceed;

        // Read live, so a change made while the game runs counts at once. The critical setting
        // implies Always Succeed.
        internal static bool AlwaysCritSucceedEnabled => alwaysCritSucceed != null && alwaysCritSucceed.Value;
        /// <summary>
        /// Example: with Always Succeed false and Guaranteed Critical true, this returns true, so
        /// the critical setting on its own makes every roll succeed.
        /// </summary>
        internal static bool AlwaysSucceedEnabled => AlwaysCritSucceedEnabled || (alwaysSucceed != null && alwaysSucceed.Value);

        private void Awake()
        {
            Log = Logger;
            // The language comes first: every other setting's description is bound in it.
            Loc.Init();
            // The value list from Loc.Choices() restricts the setting to the known languages. Its
            // own description is the only one not passed through Loc.D.
            ConfigEntry<string> language = Config.Bind("Options", "Config Language", Loc.Auto,
                new ConfigDescription("Language of these setting descriptions. Auto follows the game's language; packs in BepInEx/config/Obeliskial_Options/lang are added to the list. Requires a game restart.",
                    new AcceptableValueList<string>(Loc.Choices())));
            // The tests expect a value that matches no choice, such as Klingon, to end up
            // following the game language as Auto does.
            Loc.SetMode(language.Value);
            LogInfo("[lang] setting descriptions: " + Loc.ActiveCode);
            ConfigEntry<bool> disablePatches = Config.Bind("Options", "Disable Patches", false,
                new ConfigDescription(Loc.D("Startup troubleshooting switch: when true, the mod loads but applies no Harmony patches, so it cannot affect the game at all. Set it back to false (or delete this line) to restore functionality. Requires a game restart.")));
            alwaysSucceed = Config.Bind("Events", "Always Succeed Event Rolls", false,
                new ConfigDescription(Loc.D("Every event roll succeeds, no matter how bad the roll would have been. The dice shown on screen may not match the result.")));
            alwaysCritSucceed = Config.Bind("Events", "Guaranteed Critical Success", false,
                new ConfigDescription(Loc.D("Every event roll is a critical success. Events that have a dedicated critical-success branch use it; events without one simply succeed. Implies 'Always Succeed Event Rolls'.")));
            // The check comes after every Bind, so the config file still lists all settings even
            // when no patch is applied.
            if (disablePatches.Value)
            {
                LogWarning("Disable Patches is true: no patches applied.");
                return;
            }
            var harmony = new Harmony(GUID);
            harmony.PatchAll();
            ConfigUIDropdownPatch.Apply(harmony);
            // GetPatchedMethods covers only methods patched under this id, so the log shows just
            // what this plug-in changed.
            foreach (var method in harmony.GetPatchedMethods())
                LogInfo($"patched {method.DeclaringType.FullName}.{method.Name}");
        }

        internal static void LogInfo(string message) => Log?.LogInfo(message);
        internal static void LogWarning(string message) => Log?.LogWarning(message);
        internal static void LogDebug(string message) => Log?.LogDebug(message);
    }
}
