using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Host
    {
        /// <summary>
        /// The settings window's blocks (its own controls for the pause layout, the privacy link for
        /// the main menu's, the leave button for the pause), the Android panel's quality toggles in
        /// one group, and the help window's first-launch block holding its skip button.
        /// </summary>
        static partial void BuildSettingsWindows(GameObject prefabs, List<UIBase> menus)
        {
            var settings = menus.OfType<UISettingsMenu>().Single();
            var panel = SettingsBlock(settings, settings.gameObject, "_defaultSettingsPanel");
            foreach (var toggle in new[] { "_musicToggle", "_soundToggle", "_vibrationToggle" })
            {
                SettingsPart<Toggle>(settings, panel, toggle);
            }
            SettingsPart<Button>(settings, panel, "_faqButton");
            SettingsPart<Button>(settings, panel, "_restorePurchasesButton");
            SettingsPart<Button>(settings, SettingsBlock(settings, settings.gameObject, "_refsBlock"), "_privacyPolicyButton");
            SettingsPart<Button>(settings, SettingsBlock(settings, settings.gameObject, "_pauseBlock"), "_exitGameButton");

            var android = settings.GetComponentInChildren<UISettingsAndroid>(true);
            var groupObject = new GameObject("qualityGroup");
            groupObject.transform.SetParent(android.transform, false);
            var group = groupObject.AddComponent<ToggleGroup>();
            foreach (var toggle in new[] { "_lowQualityToggle", "_mediumQualityToggle", "_highQualityToggle" })
            {
                SettingsPart<Toggle>(android, groupObject, toggle).group = group;
            }

            var faq = menus.OfType<UIFaq>().Single();
            SettingsBlock(faq, faq.gameObject, "_defaultBlock");
            SettingsPart<Button>(faq, SettingsBlock(faq, faq.gameObject, "_firstLaunchBlock"), "_skipButton");
        }

        private static GameObject SettingsBlock(Component owner, GameObject parent, string field)
        {
            var go = new GameObject(field.TrimStart('_'));
            go.transform.SetParent(parent.transform, false);
            Set(owner, field, go);
            return go;
        }

        private static T SettingsPart<T>(Component owner, GameObject parent, string field) where T : Component
        {
            var go = new GameObject(field.TrimStart('_'));
            go.transform.SetParent(parent.transform, false);
            var part = go.AddComponent<T>();
            Set(owner, field, part);
            return part;
        }
    }
}
