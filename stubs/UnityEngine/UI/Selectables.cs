// Stand-in for UnityEngine.UI Selectable, Button, Toggle, ToggleGroup (Unity uGUI): clicks come from Player.Click.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // As Unity: active and enabled, interactable, and under no CanvasGroup that stops raycasts.
        internal bool Clickable()
        {
            if (!isActiveAndEnabled || !interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public ToggleGroup group;
        private bool on;

        // Unity's rule: in an active group, turning one on turns the others off, and the last one on stays on unless the group allows none.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (group == null || !group.isActiveAndEnabled || !isActiveAndEnabled) return;
                var members = group.Members();
                if (on || (!group.allowSwitchOff && !members.Exists(t => t.on)))
                {
                    on = true;
                    foreach (var t in members) if (t != this) t.on = false;
                }
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        // The toggles that belong to this group: active and enabled ones whose group is this.
        internal List<Toggle> Members()
        {
            var list = new List<Toggle>();
            foreach (var go in Player.AllSceneObjects())
                foreach (var t in go.GetComponents<Toggle>())
                    if (t.group == this && t.isActiveAndEnabled) list.Add(t);
            return list;
        }

        public IEnumerable<Toggle> ActiveToggles() { return Members().FindAll(t => t.isOn); }
    }
}
