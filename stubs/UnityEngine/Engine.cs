// Stand-in for the Unity engine's player loop, time, input and value types (UnityEngine.dll).
// Engine is the stand-in's own entry point: the host (the example or a test) runs each frame
// through it, where the real engine runs frames by itself.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        // Live objects without a parent, in the order they were made.
        public static IEnumerable<GameObject> Roots() => objects.Where(o => o.transform.parent == null).ToList();

        // One frame: Time.frameCount advances, every live MonoBehaviour on an active object gets
        // its Update, then the objects destroyed during the frame go and this frame's input is cleared.
        public static void RunFrame()
        {
            Time.frameCount++;
            foreach (GameObject go in objects.ToList())
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour && c != null && go.activeInHierarchy) c.SendMessage("Update");
            foreach (Object o in pendingDestroy.ToList()) Remove(o);
            pendingDestroy.Clear();
            Input.pressed.Clear();
        }

        // Runs a co-routine as the engine does: each step of it within a frame.
        public static void RunCoroutine(IEnumerator routine)
        {
            bool more;
            do
            {
                more = routine.MoveNext();
                RunFrame();
            } while (more);
        }

        private static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is Component c) { c.gameObject.components.Remove(c); return; }
            var go = (GameObject)o;
            for (int i = go.transform.childCount - 1; i >= 0; i--) Remove(go.transform.GetChild(i).gameObject);
            go.transform.parent = null;
            foreach (Component part in go.components) part.destroyed = true;
            objects.Remove(go);
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Mouse0 = 323,
        Mouse1 = 324,
    }

    // Input for the current frame, set by the host before Engine.RunFrame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        // Presses a key or mouse button (KeyCode.Mouse0 is the left button) for this frame.
        public static void Press(KeyCode key) => pressed.Add(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetMouseButtonDown(int button) => pressed.Contains(KeyCode.Mouse0 + button);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Contains(Vector3 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }
}
