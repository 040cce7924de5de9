/*
 * These xUnit tests check that starting the plug-in patches exactly nine methods, including
 * compareByMode, ArrangeHeroSelections and ConstructUI, and that Disable Patches leaves none
 * patched.
 */
using System.Linq;
using HarmonyLib;
using Obeliskial_Options;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingPatchesTheGame()
        {
            Plugin.Start();
            var patched = new Harmony(Options.GUID).GetPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
            Assert.Contains("RollManager.compareByMode", patched);
            Assert.Contains("HeroSelectionManager.ArrangeHeroSelections", patched);
            Assert.Contains("InteractiveValueList.ConstructUI", patched);
            // The exact count makes this test fail whenever a patch is added or lost and the names
            // above are not updated.
            Assert.Equal(9, patched.Count);
        }

        [Fact]
        public void DisablePatchesAppliesNone()
        {
            Plugin.Start("[Options]\nDisable Patches = true\n");
            Assert.Empty(new Harmony(Options.GUID).GetPatchedMethods());
        }
    }
}
