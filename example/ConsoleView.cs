using System;
using System.Linq;
using System.Text;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>What a person would see and touch: the shown menus with their texts and controls.</summary>
    public static class ConsoleView
    {
        private const int DragFrames = 10;

        public static string CurrentMenu() => App.Common.Resolve<CUIManager>()?.CurrentMenuType.Value.ToString();

        /// <summary>Past the boot: a menu other than the loading screen, or the intro comic, is up.</summary>
        public static bool Settled() => CurrentMenu() is string m && m != "Loading" || Object.FindObjectOfType<Comics>();

        /// <summary>A control is visible when it is active and no canvas group above it is hidden.</summary>
        private static bool Visible(Component c) =>
            c && c.gameObject.activeInHierarchy && c.GetComponentsInParents<CanvasGroup>().All(g => !g.enabled || g.alpha > 0 && g.interactable);

        /// <summary>The visible controls in hierarchy order: each root's tree top to bottom, as the screen lists them.</summary>
        private static T[] VisibleOf<T>() where T : Component =>
            Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(t => t.GetComponentsInChildren<T>()).Where(Visible).ToArray();

        private static string Name(Component c) => c.gameObject.name.TrimStart('_');

        /// <summary>The control of that name; "name#3" is the third of several listed items' controls.</summary>
        private static T Find<T>(string name) where T : Component =>
            VisibleOf<T>().Where(c => string.Equals(Name(c), name.Split('#')[0].TrimStart('_'), StringComparison.OrdinalIgnoreCase))
                .ElementAtOrDefault(name.Contains('#') && int.TryParse(name.Split('#')[1], out var n) ? n - 1 : 0);

        public static string Describe()
        {
            var text = new StringBuilder();
            var menus = Object.FindObjectOfType<UIRoot>()?.AvailableMenus ?? new System.Collections.Generic.List<UIBase>();
            var shown = menus.Where(m => m && m.State == VisbilityStates.Shown).Select(m => m.MenuType.ToString());
            if (Object.FindObjectOfType<Comics>())
            {
                shown = shown.Append("Comics");
            }
            text.AppendLine($"== {CurrentMenu()} == shown: {string.Join(", ", shown)}");
            var texts = VisibleOf<Text>().Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text)).Select(t => t.text.Trim());
            text.AppendLine("texts: " + string.Join(" | ", texts));
            text.AppendLine("buttons: " + string.Join(" ", VisibleOf<Button>().Where(b => b.interactable).Select(Name).Distinct()));
            var toggles = VisibleOf<Toggle>().Select(t => $"{Name(t)}={(t.isOn ? "on" : "off")}");
            var fields = VisibleOf<InputField>().Select(f => $"{Name(f)}=\"{f.text}\"");
            var controls = toggles.Concat(fields).ToArray();
            if (controls.Length > 0)
            {
                text.AppendLine("controls: " + string.Join(" ", controls));
            }
            return text.ToString();
        }

        public static bool Click(string name) => Find<Button>(name) is Button b && Clicks.Click(b);

        public static bool Toggle(string name) => Find<Toggle>(name) is Toggle t && Clicks.Toggle(t);

        public static bool Type(string name, string value) => Find<InputField>(name) is InputField f && Clicks.Type(f, value);

        public static bool Move(float x, float z)
        {
            var joystick = Object.FindObjectOfType<Joystick>();
            joystick?.SetInput(new Vector2(x, z));
            return joystick;
        }

        /// <summary>A finger across the menu's drag area: DX pixels over a few frames, then let go.</summary>
        public static bool Drag(float dx) =>
            App.Common.Resolve<CUIManager>()?.OrbitCamControl.Value is OrbitCamControl area && Visible(area)
            && Clicks.Drag(area.gameObject, new Vector2(dx, 0), DragFrames);

        private static T[] GetComponentsInParents<T>(this Component c) where T : Component
        {
            var found = new System.Collections.Generic.List<T>();
            for (var t = c.transform; t != null; t = t.parent)
            {
                found.AddRange(t.GetComponents<T>());
            }
            return found.ToArray();
        }
    }
}
