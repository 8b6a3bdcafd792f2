// Stand-in for the PlayFab title's server side: players, profiles, statistics, inventory, virtual currency and the catalog, kept in one JSON file under the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// The one title the client API talks to. Its players are read from the save folder at the
    /// first call and written back after each call that changes them; they live until Reset.
    /// </summary>
    public static partial class PlayFabServer
    {
        // Player tags read "title.<4-character title id>.<tag>"; the game cuts the first 11
        // characters off to get the crest id.
        internal const string TagPrefix = "title.5F3A.";
        internal const string SoftCurrency = "CO";
        internal const int StartingCoins = 100;

        private const string CatalogResource = "PlayFab/Catalog.json";
        private const string StateFile = "PlayFabServer.json";

        /// <summary>
        /// The server's clock (UTC), read by the daily check-in.
        /// </summary>
        public static Func<DateTime> Clock = () => DateTime.UtcNow;

        private static readonly Dictionary<string, Player> PlayersByLogin = new Dictionary<string, Player>();
        private static readonly List<Player> Players = new List<Player>();
        private static long _lastId;
        private static string _catalogJson;
        private static List<CatalogItem> _catalog;
        // The file the players were read from (null until the first call) and its last written text.
        private static string _statePath;
        private static string _savedJson;

        static PlayFabServer()
        {
            // A new start of the app reads the players from the file again.
            Engine.Resetting += Forget;
        }

        private class State
        {
            public long LastId;
            public List<Player> Players = new List<Player>();
            public Dictionary<string, string> Logins = new Dictionary<string, string>();
        }

        internal class Player
        {
            public string PlayFabId;
            public string DisplayName;
            public readonly List<string> Tags = new List<string>();
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
            public readonly Dictionary<string, int> Currencies = new Dictionary<string, int>();
            public int Streak;
            public DateTime? LastDailyClaim;
        }

        /// <summary>
        /// A request the server turns down; the client API hands it to the error callback.
        /// </summary>
        internal class Refusal : Exception
        {
            public readonly PlayFabErrorCode Code;

            public Refusal(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        /// <summary>
        /// Deletes the players' file, forgets every player, signs the client out and restores the clock.
        /// </summary>
        public static void Reset()
        {
            if (_statePath != null)
                File.Delete(_statePath);

            Forget();
            Clock = () => DateTime.UtcNow;
        }

        private static void Forget()
        {
            PlayersByLogin.Clear();
            Players.Clear();
            _lastId = 0;
            _statePath = null;
            _savedJson = null;
            PlayFabClientAPI.SignOut();
        }

        /// <summary>
        /// At the first call, reads the players kept in the save folder, if there are any.
        /// </summary>
        internal static void Open()
        {
            if (_statePath != null)
                return;

            _statePath = Path.Combine(Application.persistentDataPath, StateFile);

            if (!File.Exists(_statePath))
                return;

            _savedJson = File.ReadAllText(_statePath);
            State state = JsonConvert.DeserializeObject<State>(_savedJson);
            _lastId = state.LastId;
            Players.AddRange(state.Players);

            foreach (KeyValuePair<string, string> login in state.Logins)
                PlayersByLogin[login.Key] = Players.Find(p => p.PlayFabId == login.Value);
        }

        /// <summary>
        /// After a call, writes the players back if the call changed them.
        /// </summary>
        internal static void Store()
        {
            string json = JsonConvert.SerializeObject(new State
            {
                LastId = _lastId,
                Players = Players,
                Logins = PlayersByLogin.ToDictionary(l => l.Key, l => l.Value.PlayFabId)
            }, Formatting.Indented);

            if (json == _savedJson)
                return;

            File.WriteAllText(_statePath, json);
            _savedJson = json;
        }

        internal static Player Login(string loginKey, bool createAccount)
        {
            Player player;

            if (PlayersByLogin.TryGetValue(loginKey, out player))
                return player;

            if (!createAccount)
                throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found.");

            player = new Player { PlayFabId = NewId() };
            player.Currencies[SoftCurrency] = StartingCoins;

            PlayersByLogin[loginKey] = player;
            Players.Add(player);

            return player;
        }

        internal static GetPlayerCombinedInfoResultPayload Payload(Player player)
        {
            return new GetPlayerCombinedInfoResultPayload
            {
                PlayerProfile = Profile(player),
                UserInventory = player.Inventory.Select(Copy).ToList(),
                UserVirtualCurrency = new Dictionary<string, int>(player.Currencies)
            };
        }

        internal static string SetDisplayName(Player player, string displayName)
        {
            player.DisplayName = displayName;
            return displayName;
        }

        /// <summary>
        /// Statistics are aggregated by name: "Total_*" and "*_Points" add up, "Highscore*" and
        /// "PerMatch_*" keep the highest value, any other replaces. Every statistic stays at
        /// version 0.
        /// </summary>
        internal static void UpdateStatistics(Player player, List<StatisticUpdate> updates)
        {
            foreach (StatisticUpdate update in updates)
            {
                string name = update.StatisticName;
                int current;
                bool exists = player.Statistics.TryGetValue(name, out current);

                if (!exists)
                    player.Statistics[name] = update.Value;
                else if (name.StartsWith("Total_") || name.EndsWith("_Points"))
                    player.Statistics[name] = current + update.Value;
                else if (name.StartsWith("Highscore") || name.StartsWith("PerMatch_"))
                    player.Statistics[name] = Math.Max(current, update.Value);
                else
                    player.Statistics[name] = update.Value;
            }
        }

        /// <summary>
        /// Players holding the statistic, highest value first (ties in sign-up order). The top
        /// list starts at position 0; the list around the player is centred on him, and a player
        /// without the statistic comes last with 0.
        /// </summary>
        internal static List<PlayerLeaderboardEntry> Leaderboard(Player player, string statisticName, int maxResults, bool aroundPlayer)
        {
            List<Player> ranked = Players
                .Where(p => p.Statistics.ContainsKey(statisticName))
                .OrderByDescending(p => p.Statistics[statisticName])
                .ToList();

            var entries = new List<PlayerLeaderboardEntry>();

            for (int i = 0; i < ranked.Count; i++)
            {
                entries.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = ranked[i].PlayFabId,
                    DisplayName = ranked[i].DisplayName,
                    Position = i,
                    StatValue = ranked[i].Statistics[statisticName],
                    Profile = Profile(ranked[i])
                });
            }

            if (!aroundPlayer)
                return entries.Take(maxResults).ToList();

            if (!ranked.Contains(player))
            {
                entries.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = player.PlayFabId,
                    DisplayName = player.DisplayName,
                    Position = entries.Count,
                    StatValue = 0,
                    Profile = Profile(player)
                });
            }

            int index = entries.FindIndex(e => e.PlayFabId == player.PlayFabId);
            int start = Math.Max(0, Math.Min(index - maxResults / 2, entries.Count - maxResults));

            return entries.Skip(start).Take(maxResults).ToList();
        }

        /// <summary>
        /// A fresh copy of the catalog, so the caller cannot change the server's own.
        /// </summary>
        internal static List<CatalogItem> CatalogCopy()
        {
            return JsonConvert.DeserializeObject<List<CatalogItem>>(CatalogJson());
        }

        /// <summary>
        /// Buys one catalog item at its listed price in a currency the player holds ("CO"), then
        /// grants it.
        /// </summary>
        internal static List<ItemInstance> Purchase(Player player, string itemId, string currency, int price)
        {
            CatalogItem item = FindItem(itemId);
            uint listedPrice;

            if (item.VirtualCurrencyPrices == null
                || !item.VirtualCurrencyPrices.TryGetValue(currency ?? string.Empty, out listedPrice)
                || !player.Currencies.ContainsKey(currency))
                throw new Refusal(PlayFabErrorCode.WrongVirtualCurrency, $"Item {itemId} is not sold for {currency}.");

            if (listedPrice != price)
                throw new Refusal(PlayFabErrorCode.WrongPrice, $"Item {itemId} costs {listedPrice} {currency}, not {price}.");

            if (player.Currencies[currency] < price)
                throw new Refusal(PlayFabErrorCode.InsufficientFunds, $"Not enough {currency}: {player.Currencies[currency]} of {price}.");

            player.Currencies[currency] -= price;

            return Grant(player, item);
        }

        /// <summary>
        /// Adds the item to the inventory; a bundle also grants its items and currencies.
        /// </summary>
        internal static List<ItemInstance> Grant(Player player, CatalogItem item)
        {
            var granted = new List<ItemInstance>();
            var instance = new ItemInstance { ItemId = item.ItemId, ItemInstanceId = NewId(), ItemClass = item.ItemClass };

            player.Inventory.Add(instance);
            granted.Add(Copy(instance));

            if (item.Bundle == null)
                return granted;

            if (item.Bundle.BundledItems != null)
            {
                foreach (string bundledId in item.Bundle.BundledItems)
                    granted.AddRange(Grant(player, FindItem(bundledId)));
            }

            if (item.Bundle.BundledVirtualCurrencies != null)
            {
                foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies)
                    AddCurrency(player, currency.Key, (int)currency.Value);
            }

            return granted;
        }

        internal static CatalogItem FindItem(string itemId)
        {
            CatalogItem item = Catalog().Find(i => i.ItemId == itemId);

            if (item == null)
                throw new Refusal(PlayFabErrorCode.ItemNotFound, $"Item {itemId} is not in the catalog.");

            return item;
        }

        internal static void AddCurrency(Player player, string currency, int amount)
        {
            int balance;
            player.Currencies.TryGetValue(currency, out balance);
            player.Currencies[currency] = balance + amount;
        }

        private static PlayerProfileModel Profile(Player player)
        {
            return new PlayerProfileModel
            {
                DisplayName = player.DisplayName,
                Tags = player.Tags.Select(t => new TagModel { TagValue = t }).ToList(),
                Statistics = player.Statistics
                    .Select(s => new StatisticModel { Name = s.Key, Value = s.Value, Version = 0 })
                    .ToList()
            };
        }

        private static ItemInstance Copy(ItemInstance instance)
        {
            return new ItemInstance
            {
                ItemId = instance.ItemId,
                ItemInstanceId = instance.ItemInstanceId,
                ItemClass = instance.ItemClass
            };
        }

        private static string NewId()
        {
            _lastId++;
            return _lastId.ToString("X16");
        }

        private static List<CatalogItem> Catalog()
        {
            if (_catalog == null)
                _catalog = JsonConvert.DeserializeObject<List<CatalogItem>>(CatalogJson());

            return _catalog;
        }

        private static string CatalogJson()
        {
            if (_catalogJson == null)
            {
                using (Stream stream = typeof(PlayFabServer).Assembly.GetManifestResourceStream(CatalogResource))
                using (var reader = new StreamReader(stream))
                {
                    _catalogJson = reader.ReadToEnd();
                }
            }

            return _catalogJson;
        }
    }
}
