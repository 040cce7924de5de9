using HarmonyLib;

namespace Obeliskial_Options
{
    // 'Always Succeed' forces every check that decides or shows an event
    // roll's verdict to success while the option is on.
    //
    // 'Guaranteed Critical Success' additionally forces crits on successful
    // character rolls whose reply has a critical roll
    // (SsRollNumberCritical != -1).
    [HarmonyPatch]
    internal static class EventRollPatches
    {
        // Every roll comparison passes.
        [HarmonyPrefix]
        [HarmonyPatch(typeof(RollManager), nameof(RollManager.compareByMode))]
        public static bool CompareByModePrefix(ref bool __result)
        {
            if (!Options.AlwaysSucceedEnabled) return true;
            __result = true;
            // Returning false skips the original method, so the forced true is what callers get.
            return false;
        }

        // The per-character success verdict.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(CharRollData), nameof(CharRollData.IsSuccess))]
        public static void IsSuccessPostfix(ref bool __result)
        {
            if (Options.AlwaysSucceedEnabled) __result = true;
        }

        // Turns a successful character roll into a crit, unless the reply has
        // no critical roll.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(RollManager), nameof(RollManager.isCritical))]
        public static void IsCriticalPostfix(EventReplyData replySelected, bool isSuccess, ref bool __result)
        {
            // Results that are already critical are left as they are. Only a successful roll with
            // the crit option on is upgraded.
            if (__result || !Options.AlwaysCritSucceedEnabled || !isSuccess || replySelected == null) return;
            if (!replySelected.SsRoll || replySelected.SsRollTarget != Enums.RollTarget.Character) return;
            if (replySelected.SsRollNumberCritical == -1) return; // reply has no critical roll key
            __result = true;
        }

        // Result data of the selected reply.
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EventReplyData), nameof(EventReplyData.GetData))]
        public static void GetDataPrefix(EventReplyData __instance, ref bool success, ref bool isCritical)
        {
            // The prefix rewrites the arguments before GetData reads them, so the success branch
            // of the reply data is chosen.
            if (!Options.AlwaysSucceedEnabled || __instance == null) return;
            success = true;
            // This uses the same reply test as IsCriticalPostfix, but here it applies only while
            // Always Succeed is also on.
            if (Options.AlwaysCritSucceedEnabled && __instance.SsRoll
                && __instance.SsRollTarget == Enums.RollTarget.Character && __instance.SsRollNumberCritical != -1)
            {
                isCritical = true;
            }
        }

        // Result title / banner.
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EventManager), nameof(EventManager.ShowResultTitle))]
        public static void ShowResultTitlePrefix(ref bool success)
        {
            if (Options.AlwaysSucceedEnabled) success = true;
        }

        // Result container: every character and the group count as winners.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Events.EventResultManager), "OnResult")]
        public static void OnResultPostfix(Events.EventResultManager __instance)
        {
            if (__instance == null || !Options.AlwaysSucceedEnabled) return;
            // Only existing entries are set, because the array keeps its length.
            for (int i = 0; i < __instance.CharWinner.Length; i++)
                __instance.CharWinner[i] = true;
            __instance.IsThereSuccess = true;
            __instance.IsThereFail = false;
            // groupWinner is set by name through Traverse.
            Traverse.Create(__instance).Field("groupWinner").SetValue(true);
            Options.Log?.LogInfo($"[event] forced success (group={__instance.IsGroup})");
        }
    }
}
