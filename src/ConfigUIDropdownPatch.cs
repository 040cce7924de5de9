using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Obeliskial_Options
{
    // Makes the open option list of the config manager's dropdowns close on
    // any click outside it or on Escape. The closing part runs as a small
    // per-dropdown MonoBehaviour.
    internal static class ConfigUIDropdownPatch
    {
        internal static void Apply(Harmony harmony)
        {
            // The builders are looked up by name, so the config manager types need no compile-time
            // reference, and a name that does not resolve is simply skipped.
            string[] builders =
            {
                "ConfigManager.UI.InteractiveValues.InteractiveEnum",
                "ConfigManager.UI.InteractiveValues.InteractiveFlags",
                "ConfigManager.UI.InteractiveValues.InteractiveValueList",
            };
            int patched = 0;
            foreach (string name in builders)
            {
                // Each builder gets its own try, so one failing lookup or patch leaves the other
                // builders patched.
                try
                {
                    Type t = AccessTools.TypeByName(name);
                    if (t == null) continue;
                    MethodInfo m = AccessTools.Method(t, "ConstructUI", new[] { typeof(UnityEngine.GameObject) });
                    // AccessTools.Method also finds inherited methods. Without this check, a base
                    // ConstructUI would get the postfix once for each subclass that inherits it.
                    if (m == null || m.DeclaringType != t) continue; // not overridden here
                    harmony.Patch(
                        m,
                        postfix: new HarmonyMethod(
                            typeof(ConfigUIDropdownPatch).GetMethod("Postfix",
                                BindingFlags.NonPublic | BindingFlags.Static)));
                    patched++;
                }
                catch (Exception e)
                {
                    Options.LogWarning($"[ui] dropdown auto-close for {name} failed: {e.GetType().Name} {e.Message}");
                }
            }
            if (patched > 0) Options.LogInfo($"[ui] config manager dropdowns will close on outside click / Escape ({patched} builders)");
        }

        // Runs after the concrete ConstructUI has built the row; grab the Dropdown
        // it set and hand the MonoBehaviour it to watch.
        private static void Postfix(object __instance)
        {
            try
            {
                var dd = Traverse.Create(__instance).Field("dropdown").GetValue<Dropdown>();
                // The component check keeps one watcher per dropdown if ConstructUI runs again on
                // the same row.
                if (dd == null || dd.GetComponent<DropdownAutoCloser>() != null) return;
                dd.gameObject.AddComponent<DropdownAutoCloser>().Bind(dd);
            }
            catch (Exception e)
            {
                Options.LogWarning($"[ui] dropdown hook failed: {e.GetType().Name} {e.Message}");
            }
        }
    }

    // Watches its Dropdown while it is expanded and closes it on a click
    // outside the dropdown / its open list, or on Escape. Idles while the
    // list is collapsed and removes itself once the dropdown is gone.
    internal class DropdownAutoCloser : MonoBehaviour
    {
        private Dropdown dropdown;
        /// <summary>
        /// -1 means the list has not been seen open yet. Otherwise it holds the frame on which
        /// Update first saw the list.
        /// </summary>
        private int openedFrame = -1;

        // Dropdown keeps the expanded list as this private GameObject until it
        // hides.
        private static readonly FieldInfo ExpandedListField =
            AccessTools.Field(typeof(Dropdown), "m_Dropdown");

        internal void Bind(Dropdown target)
        {
            dropdown = target;
            Options.LogDebug($"[ui] dropdown auto-close attached to '{target.name}'");
        }

        private void Update()
        {
            // A destroyed Dropdown compares equal to null under Unity's object equality, so the
            // watcher removes itself.
            if (dropdown == null) { Destroy(this); return; }
            var list = ExpandedListField != null ? ExpandedListField.GetValue(dropdown) as GameObject : null;
            if (list == null) { openedFrame = -1; return; } // collapsed: idle watcher

            // Don't close on the frame the user clicked it open, nor on the
            // frame right after.
            if (openedFrame < 0) { openedFrame = Time.frameCount; return; }
            // For example, if the list is first seen at frame 100, frames 100 and 101 are skipped
            // and clicks count from frame 102.
            if (Time.frameCount - openedFrame < 2) return;

            if (Input.GetKeyDown(KeyCode.Escape)) { dropdown.Hide(); return; }
            // The left and right mouse buttons both count as clicks.
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1)) return;

            if (PointerOverDropdown(list)) return; // clicking list items / the reopen toggle
            dropdown.Hide();
        }

        private bool PointerOverDropdown(GameObject list)
        {
            try
            {
                var es = EventSystem.current;
                if (es != null)
                {
                    var ped = new PointerEventData(es) { position = Input.mousePosition };
                    var results = new List<RaycastResult>();
                    es.RaycastAll(ped, results);
                    if (results.Count > 0)
                    {
                        // RaycastAll sorts its hits, so only the topmost object under the pointer
                        // decides.
                        Transform hit = results[0].gameObject.transform;
                        return hit.IsChildOf(dropdown.transform) || hit.IsChildOf(list.transform);
                    }
                    // Nothing under the pointer counts as an outside click, so the list closes.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Raycast path unusable: fall back to the rect check below.
                Options.LogDebug($"[ui] dropdown raycast check failed: {e.GetType().Name}");
            }
            // No event system or raycast failed — approximate with rect layout
            // in the dropdown's own camera space.
            return PointerInside(list) || PointerInside(dropdown.gameObject);
        }

        private static bool PointerInside(GameObject target)
        {
            var rt = target.transform as RectTransform;
            if (rt == null) return false;
            var canvas = target.GetComponentInParent<Canvas>();
            Canvas root = canvas != null ? canvas.rootCanvas : null;
            // Overlay canvases need a null camera in RectangleContainsScreenPoint. The other
            // render modes use the root canvas's world camera.
            Camera cam = (root != null && root.renderMode != RenderMode.ScreenSpaceOverlay) ? root.worldCamera : null;
            return RectTransformUtility.RectangleContainsScreenPoint(rt, Input.mousePosition, cam);
        }
    }
}
