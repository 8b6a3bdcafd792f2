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
            // The first-time info panel, switched on by the game for the first showing only, holds
            // its OK button; the reward panel the days and the collect button.
            var info = Block(daily, daily.gameObject, "_infoPanel", active: false);
            Part<Button>(daily, info, "_infoOKButton");
            var reward = Block(daily, daily.gameObject, "_rewardPanel");
            var collect = Part<Button>(daily, reward, "_collectButton");
            Part<Text>(daily, collect.gameObject, "_collectButtonText");
            Set(daily, "_dailyRewards", Enumerable.Range(1, 5).Select(i =>
            {
                var day = Child<UIDailyRewardElement>(reward, "day" + i);
                Set(day, "_isDay5", i == 5);
                return day;
            }).ToList());
            Set(daily, "_fifthDayBoxes", DailyBoxes("fifthDayBox"));
            Set(menus.OfType<UIGetReward>().Single(), "_dailyBoxes", DailyBoxes("dailyBox"));

            // The leaderboard's three tabs form one group; the daily tab starts on.
            var board = menus.OfType<UILeaderboardMenu>().Single();
            var group = Child<ToggleGroup>(board.gameObject, "tabs");
            foreach (var tab in new[] { "daily", "weekly", "monthly" })
            {
                var toggle = Part<Toggle>(board, group.gameObject, "_" + tab + "Toggle");
                toggle.isOn = tab == "daily";
                toggle.group = group;
            }
        }

        private static List<Sprite> DailyBoxes(string name) =>
            Enumerable.Range(0, DailyBoxColours)
                .Select(i => Sprite.Create(new Texture2D(16, 16, TextureFormat.RGB24, false) { name = name + i }, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f)))
                .ToList();
    }
}
