using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Host
    {
        private const int DailyBoxColours = 3;

        /// <summary>
        /// The daily reward window's panels and five day tiles (the fifth the big box), the box
        /// colours it shares with the reward screen, and the leaderboard's tabs.
        /// </summary>
        static partial void BuildAccountWindows(GameObject prefabs, List<UIBase> menus)
        {
            var daily = menus.OfType<UIDailyReward>().Single();
            // The first-time info panel holds its OK button; the reward panel the days and the collect button.
            var info = AccountPart(daily.gameObject, "infoPanel");
            Set(daily, "_infoPanel", info);
            Set(daily, "_infoOKButton", AccountPart(info, "infoOKButton").AddComponent<Button>());
            var reward = AccountPart(daily.gameObject, "rewardPanel");
            Set(daily, "_rewardPanel", reward);
            var collect = AccountPart(reward, "collectButton");
            Set(daily, "_collectButton", collect.AddComponent<Button>());
            Set(daily, "_collectButtonText", AccountPart(collect, "collectButtonText").AddComponent<Text>());
            Set(daily, "_dailyRewards", Enumerable.Range(1, 5).Select(i =>
            {
                var day = AccountPart(reward, "day" + i).AddComponent<UIDailyRewardElement>();
                Set(day, "_isDay5", i == 5);
                return day;
            }).ToList());
            Set(daily, "_fifthDayBoxes", DailyBoxes("fifthDayBox"));
            Set(menus.OfType<UIGetReward>().Single(), "_dailyBoxes", DailyBoxes("dailyBox"));

            // The leaderboard's three tabs form one group; the daily tab starts on.
            var board = menus.OfType<UILeaderboardMenu>().Single();
            var group = AccountPart(board.gameObject, "tabs").AddComponent<ToggleGroup>();
            foreach (var tab in new[] { "daily", "weekly", "monthly" })
            {
                var toggle = AccountPart(group.gameObject, tab + "Toggle").AddComponent<Toggle>();
                toggle.isOn = tab == "daily";
                toggle.group = group;
                Set(board, "_" + tab + "Toggle", toggle);
            }
        }

        private static GameObject AccountPart(GameObject parent, string name)
        {
            var part = new GameObject(name);
            part.transform.SetParent(parent.transform, false);
            return part;
        }

        private static List<Sprite> DailyBoxes(string name) =>
            Enumerable.Range(0, DailyBoxColours)
                .Select(i => Sprite.Create(new Texture2D(16, 16, TextureFormat.RGB24, false) { name = name + i }, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f)))
                .ToList();
    }
}
