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
            var panel = Block(settings, settings.gameObject, "_defaultSettingsPanel");
            foreach (var toggle in new[] { "_musicToggle", "_soundToggle", "_vibrationToggle" })
            {
                Part<Toggle>(settings, panel, toggle);
            }
            Part<Button>(settings, panel, "_faqButton");
            Part<Button>(settings, panel, "_restorePurchasesButton");
            Part<Button>(settings, Block(settings, settings.gameObject, "_refsBlock"), "_privacyPolicyButton");
            Part<Button>(settings, Block(settings, settings.gameObject, "_pauseBlock"), "_exitGameButton");

            var android = settings.GetComponentInChildren<UISettingsAndroid>(true);
            var group = Child<ToggleGroup>(android.gameObject, "qualityGroup");
            foreach (var toggle in new[] { "_lowQualityToggle", "_mediumQualityToggle", "_highQualityToggle" })
            {
                Part<Toggle>(android, group.gameObject, toggle).group = group;
            }

            var faq = menus.OfType<UIFaq>().Single();
            Block(faq, faq.gameObject, "_defaultBlock");
            Part<Button>(faq, Block(faq, faq.gameObject, "_firstLaunchBlock"), "_skipButton");
        }
    }
}
