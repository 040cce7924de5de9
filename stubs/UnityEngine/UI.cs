// Stand-in for the Unity engine's UI (UnityEngine.dll, UnityEngine.UI.dll): canvases, cameras,
// screen rectangles, the Dropdown and the event system's raycast, with only the members this
// plug-in, the config manager's stand-in and the start call. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }

        // The topmost canvas above this one, or this one.
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas above = t.gameObject.GetComponent<Canvas>();
                    if (above != null) root = above;
                }
                return root;
            }
        }
    }

    public static class RectTransformUtility
    {
        // The stand-in's rectangles are already in screen pixels, so no camera projection is needed.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector3 screenPoint, Camera cam) =>
            rect.screenRect.Contains(screenPoint);
    }
}

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        private readonly List<string> options = new List<string>();
        // The open list, from Show() until Hide().
        private GameObject m_Dropdown;

        public bool IsExpanded => m_Dropdown != null;

        public void AddOptions(List<string> labels) => options.AddRange(labels);

        // Opens the list on the root canvas, one row of the dropdown's size an option, below it.
        public void Show()
        {
            if (m_Dropdown != null) return;
            m_Dropdown = new GameObject("Dropdown List", typeof(RectTransform));
            Canvas canvas = gameObject.GetComponentInParent<Canvas>();
            m_Dropdown.transform.parent = canvas != null ? canvas.rootCanvas.transform : transform;
            Rect own = ((RectTransform)transform).screenRect;
            float height = own.height * options.Count;
            ((RectTransform)m_Dropdown.transform).screenRect = new Rect(own.x, own.y - height, own.width, height);
        }

        public void Hide()
        {
            if (m_Dropdown != null) Destroy(m_Dropdown);
            m_Dropdown = null;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void Awake() => current = this;

        // Every active UI object on a canvas whose rectangle holds the pointer, topmost (drawn
        // last) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject root in Engine.Roots()) Collect(root.transform, eventData.position, raycastResults);
            raycastResults.Reverse();
        }

        private static void Collect(Transform t, Vector3 point, List<RaycastResult> hits)
        {
            if (!t.gameObject.activeSelf) return;
            if (t is RectTransform rt && rt.screenRect.Contains(point) && t.gameObject.GetComponentInParent<Canvas>() != null)
                hits.Add(new RaycastResult { gameObject = t.gameObject });
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), point, hits);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector3 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
