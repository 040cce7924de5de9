using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using HarmonyLib;
using Obeliskial_Options;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HeroSelectionTests
    {
        // Main characters, the first withSecondary of them with a secondary class.
        private static void Heroes(int count, int withSecondary)
        {
            Globals.Instance = new Globals();
            for (int i = 0; i < count; i++)
                Globals.Instance.SubClass["hero" + i] = new SubClassData { MainCharacter = true, HeroClassSecondary = i < withSecondary ? Enums.HeroClass.Mage : Enums.HeroClass.None };
        }

        // The heroes on each page left after the hero selection co-routine.
        private static int[] RunHeroSelection()
        {
            var manager = new GameObject("HeroSelectionManager").AddComponent<HeroSelectionManager>();
            Engine.RunCoroutine(manager.StartCoContinue());
            Transform pages = manager.charactersPages.transform;
            return Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i).childCount).ToArray();
        }

        [Fact]
        public void TwentyHeroesWithASecondaryClassGetPagesOf24()
        {
            Plugin.Start();
            // 40 heroes need 3 pages of 16: two are added, 24 + 16 fill two, the third goes.
            Heroes(40, 20);
            Assert.Equal(new[] { 24, 16 }, RunHeroSelection());
            // Few heroes keep the one page.
            Heroes(5, 5);
            Assert.Equal(new[] { 5 }, RunHeroSelection());
        }

        [Fact]
        public void SlotCountStaysWithin16To28()
        {
            Heroes(0, 0);
            Assert.Equal(16, HeroSelectionPatch.SlotCount());
            Heroes(30, 30);
            Assert.Equal(28, HeroSelectionPatch.SlotCount());
        }

        [Fact]
        public void TranspilerLeavesCodeWithoutA9AsItIs()
        {
            var code = new List<CodeInstruction> { new CodeInstruction(OpCodes.Ldc_I4_S, (sbyte)8), new CodeInstruction(OpCodes.Ret) };
            Assert.Equal(code, HeroSelectionPatch.Transpiler(code));
        }
    }
}
