using System;
using System.Globalization;
using System.Linq;
using UniRx;
using UnityEngine;

namespace App
{
    public static class Miscellaneous
    {
        private const int MinNameLength = 3;
        private const int MaxNameLength = 12;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ConvertDateTimeToUnixTimestamp(DateTime date) =>
            (long)(date.ToUniversalTime() - Epoch).TotalSeconds;

        /// <summary>Seconds since 1970 as text, in UTC.</summary>
        public static DateTime UnixTimestampToDateTime(string timestamp) =>
            Epoch.AddSeconds(double.Parse(timestamp, CultureInfo.InvariantCulture));

        /// <summary>Trimmed, cut to 12 characters and padded with underscores to 3.</summary>
        public static string CorrectPlayerName(string name)
        {
            name = (name ?? "").Trim();
            if (name.Length > MaxNameLength)
            {
                name = name.Substring(0, MaxNameLength);
            }
            return name.PadRight(MinNameLength, '_');
        }

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, length).Select(_ => chars[UnityEngine.Random.Range(0, chars.Length)]).ToArray());
        }

        /// <summary>The position of one rect transform's centre in another's local space.</summary>
        public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to) =>
            to.InverseTransformPoint(from.position);
    }

    public static class Rules
    {
        private const int MaxSkinLevelIndex = 4;

        /// <summary>Two player levels to a skin stage, up to the last stage.</summary>
        public static int SkinLevelIndexByPlayerLevel(int level) => Mathf.Clamp(level / 2, 0, MaxSkinLevelIndex);
    }

    public static class SharedEvents
    {
        public static readonly ReactiveCommand OnAnyPlayerLevelChanged = new ReactiveCommand();
    }
}
