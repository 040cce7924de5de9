using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using UnityEngine;

namespace Obeliskial_Options
{
    // The hero selection co-routine places 9 heroes per page. Widen the page
    // instead of relying on more pages:
    //   1. transpile: the first literal 9 inside the selection co-routine
    //      becomes SlotCount() (16..28);
    //   2. prefix: top up page GameObjects so enough pages exist;
    //   3. postfix: remove pages left empty.
    [HarmonyPatch]
    internal static class HeroSelectionPatch
    {
        private const int VanillaSlots = 9;

        internal static bool SlotsExpanded { get; private set; }

        [HarmonyTargetMethod]
        public static MethodBase TargetMethod()
        {
            // The co-routine body is MoveNext on a nested type whose name contains
            // StartCoContinue. The result is null when no nested type matches.
            return typeof(HeroSelectionManager).GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(t => t.Name.Contains("StartCoContinue"))
                ?.GetMethod("MoveNext", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        [HarmonyPrepare]
        public static bool Prepare()
        {
            if (TargetMethod() == null)
            {
                Options.Log?.LogWarning("[clone] hero selection state machine not found; clones fall back to the vanilla slot count.");
                // Returning false makes Harmony skip every patch in this class, so the transpiler
                // never runs and SlotsExpanded stays false.
                return false;
            }
            return true;
        }

        // Replaces the first literal 9 in the co-routine with SlotCount().
        [HarmonyTranspiler]
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var codes = instructions.ToList();
            // A 9 may be emitted as ldc.i4.s, whose operand is an sbyte, or as ldc.i4.
            // Convert.ToInt32 compares both. Only the first match is used.
            int at = codes.FindIndex(ci =>
                (ci.opcode == OpCodes.Ldc_I4_S || ci.opcode == OpCodes.Ldc_I4)
                && Convert.ToInt32(ci.operand) == VanillaSlots);
            if (at < 0)
            {
                Options.Log?.LogWarning($"[clone] slot constant ({VanillaSlots}) not found in hero selection; clones fall back to the vanilla slot count.");
                // Returning the instructions unchanged keeps the vanilla page of 9.
                return codes;
            }
            // A static call with no arguments pushes one int, exactly like the literal it
            // replaces, so the stack stays balanced.
            codes[at] = new CodeInstruction(OpCodes.Call,
                AccessTools.Method(typeof(HeroSelectionPatch), nameof(SlotCount)));
            SlotsExpanded = true;
            Options.Log?.LogInfo($"[clone] hero selection page slots widened (was {VanillaSlots}).");
            return codes;
        }

        // Cards per page: main characters with a secondary class + 4,
        // clamped to 16..28.
        public static int SlotCount()
        {
            int heroes = 0;
            try
            {
                var dict = Globals.Instance != null ? Globals.Instance.SubClass : null;
                if (dict != null)
                    foreach (var sc in dict.Values)
                        if (sc != null && sc.MainCharacter && sc.HeroClassSecondary != Enums.HeroClass.None)
                            heroes++;
            }
            catch { heroes = 0; }
            // For example, 20 qualifying heroes give 24, 5 give 9 which is raised to 16, and 30
            // give 34 which is capped at 28. An exception counts as 0 heroes, which gives 16.
            return Math.Min(28, Math.Max(16, heroes + 4));
        }
    }

    // With slots widened, make sure enough page objects exist, then drop any
    // that ended up without heroes.
    [HarmonyPatch]
    internal static class HeroSelectionPaging
    {
        /// <summary>
        /// This page size matches the lower bound of SlotCount.
        /// </summary>
        private const int PerPage = 16;

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroSelectionManager), nameof(HeroSelectionManager.ArrangeHeroSelections))]
        // Called on the parent holding the page objects; finds the count of
        // heroes the predicate selects and makes sure the (16-slot) pages exist.
        public static void EnsurePageCount(GameObject parent, Func<HeroSelection, bool> filter)
        {
            try
            {
                if (parent == null || filter == null || parent.transform.childCount == 0) return;
                int count = 0;
                var dict = Traverse.Create(HeroSelectionManager.Instance)
                    .Field("heroSelectionDictionary").GetValue<Dictionary<string, HeroSelection>>();
                if (dict == null) return;
                foreach (var sel in dict.Values)
                    if (sel != null && filter(sel)) count++;
                // This rounds up. For example, 33 heroes need (33 + 15) / 16 = 3 pages, while 0
                // heroes need 0 pages, so nothing is added.
                int needed = (count + PerPage - 1) / PerPage;
                // The loop starts at the existing child count, so only missing pages are added,
                // and their names continue the index.
                for (int i = parent.transform.childCount; i < needed; i++)
                {
                    var page = new GameObject("Page" + i);
                    page.transform.parent = parent.transform;
                    // The local transform is reset so a new page sits exactly on its parent.
                    page.transform.localPosition = Vector3.zero;
                    page.transform.localScale = Vector3.one;
                    page.transform.localRotation = Quaternion.identity;
                    page.SetActive(false);
                }
            }
            catch (Exception e)
            {
                Options.Log?.LogWarning($"[hero] page top-up failed: {e.GetType().Name} {e.Message}");
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroSelectionManager), nameof(HeroSelectionManager.ArrangeHeroSelections))]
        // Empty pages only add UP/DOWN steps. Once ArrangeHeroSelections has
        // run, remove every empty page past the first, iterating from the end.
        public static void TrimEmptyPages(GameObject parent)
        {
            try
            {
                int removed = 0;
                // The loop stops at 1, so the first page is kept even when it is empty.
                for (int i = parent.transform.childCount - 1; i >= 1; i--)
                {
                    var page = parent.transform.GetChild(i);
                    if (page.childCount == 0)
                    {
                        removed++;
                        // Destroy is deferred to the end of the frame, so the child count and
                        // indices do not change during this loop.
                        UnityEngine.Object.Destroy(page.gameObject);
                    }
                }
                if (removed > 0)
                    Options.Log?.LogInfo($"[hero] removed {removed} empty page(s) from {parent.name}");
            }
            catch (Exception e)
            {
                Options.Log?.LogWarning($"[hero] page cleanup failed: {e.GetType().Name} {e.Message}");
            }
        }
    }
}
