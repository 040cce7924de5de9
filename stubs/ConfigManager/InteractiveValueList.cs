// Stand-in for the config manager plug-in (another maker's, loaded beside this one): only the
// row builder for list settings, which this plug-in's own settings use (Options / Config
// Language). It builds the row's UI objects; nothing is drawn.
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace ConfigManager.UI.InteractiveValues
{
    public class InteractiveValueList
    {
        private readonly ConfigEntryBase entry;
        public Dropdown dropdown;

        public InteractiveValueList(ConfigEntryBase entry) => this.entry = entry;

        // The row fills its parent's width: the setting's name on the left half, a dropdown of
        // its acceptable values on the right, one line high at the parent's top. A row built
        // again keeps the UI it has.
        public void ConstructUI(GameObject parent)
        {
            if (dropdown != null) return;
            Rect area = ((RectTransform)parent.transform).screenRect;
            const float lineHeight = 30;
            float top = area.y + area.height - lineHeight;
            var row = new GameObject(entry.Key, typeof(RectTransform));
            row.transform.parent = parent.transform;
            ((RectTransform)row.transform).screenRect = new Rect(area.x, top, area.width, lineHeight);
            var box = new GameObject("Dropdown", typeof(RectTransform));
            box.transform.parent = row.transform;
            ((RectTransform)box.transform).screenRect = new Rect(area.x + area.width / 2, top, area.width / 2, lineHeight);
            dropdown = box.AddComponent<Dropdown>();
            var values = (AcceptableValueList<string>)entry.Description.AcceptableValues;
            dropdown.AddOptions(values.AcceptableValues.ToList());
        }
    }
}
