/*
 * These xUnit tests build the Config Language row with the config manager's InteractiveValueList
 * on a 1920 by 1080 canvas, open its dropdown and then step frames by hand. Each step sets the
 * mouse position, presses one key and runs one frame. The asserts check when the open list closes:
 * never in the two frames after opening, then on an outside click or Escape, but not on a click
 * over the list or the dropdown. Without an EventSystem, the rectangles alone must give the same
 * result. A row built twice must attach its auto-close watcher only once.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using ConfigManager.UI.InteractiveValues;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The Config Language row as the config manager builds it, its list opened: the dropdown
    // spans x 960..1920, y 1050..1080 of the canvas; the list of its three options lies below,
    // y 960..1050.
    public class DropdownTests : IDisposable
    {
        private readonly GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        private readonly InteractiveValueList row;
        private Dropdown Dropdown => row.dropdown;

        public DropdownTests()
        {
            // The plug-in starts first, so the patched ConstructUI is in place before the row is
            // built.
            Plugin.Start();
            ((RectTransform)canvas.transform).screenRect = new Rect(0, 0, 1920, 1080);
            new GameObject("EventSystem", typeof(EventSystem)).transform.parent = canvas.transform;
            row = new InteractiveValueList(Plugin.Started.Config["Options", "Config Language"]);
            row.ConstructUI(canvas);
            Dropdown.Show();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(canvas);
            // In Unity, Destroy takes effect at the end of a frame, so one frame runs to finish
            // the teardown.
            Engine.RunFrame();
        }

        // The two frames after the list opened, in which clicks don't count.
        private static void OpeningFrames()
        {
            Engine.RunFrame();
            Engine.RunFrame();
        }

        /// <summary>
        /// Each call is exactly one frame with one key down at the given point, and Escape ignores
        /// the point.
        /// </summary>
        private static void Frame(KeyCode key, float x = 0, float y = 0)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.Press(key);
            Engine.RunFrame();
        }

        [Fact]
        public void OutsideClickThreeFramesAfterOpeningCloses()
        {
            OpeningFrames();
            Frame(KeyCode.Mouse0, 100, 100);
            Assert.False(Dropdown.IsExpanded);
        }

        [Fact]
        public void ClicksInTheTwoFramesAfterOpeningDoNotClose()
        {
            // Trace: the clicks in frames one and two are ignored, and the click in frame three
            // closes the list.
            Frame(KeyCode.Mouse0, 100, 100);
            Frame(KeyCode.Mouse1, 100, 100);
            Assert.True(Dropdown.IsExpanded);
            Frame(KeyCode.Mouse1, 100, 100);
            Assert.False(Dropdown.IsExpanded);
        }

        [Fact]
        public void EscapeCloses()
        {
            OpeningFrames();
            Frame(KeyCode.Escape);
            Assert.False(Dropdown.IsExpanded);
        }

        [Fact]
        public void ClicksOnTheListOrTheDropdownKeepItOpen()
        {
            OpeningFrames();
            // The point (1000,1000) lies on the list, at y 960..1050, and (1000,1060) lies on the
            // dropdown, at y 1050..1080.
            Frame(KeyCode.Mouse0, 1000, 1000);
            Frame(KeyCode.Mouse0, 1000, 1060);
            Assert.True(Dropdown.IsExpanded);
        }

        [Fact]
        public void WithoutEventSystemTheRectanglesDecide()
        {
            EventSystem.current = null;
            OpeningFrames();
            Frame(KeyCode.Mouse0, 1000, 1000);
            Assert.True(Dropdown.IsExpanded);
            Frame(KeyCode.Mouse0, 100, 100);
            Assert.False(Dropdown.IsExpanded);
        }

        [Fact]
        public void RowBuiltTwiceGetsOneWatcher()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                var again = new InteractiveValueList(Plugin.Started.Config["Options", "Config Language"]);
                again.ConstructUI(canvas);
                again.ConstructUI(canvas);
            }
            finally { Console.SetOut(console); }
            // The watcher announces itself on the console, so counting that message counts the
            // watchers attached.
            Assert.Single(Regex.Matches(log.ToString(), "auto-close attached"));
        }
    }
}
