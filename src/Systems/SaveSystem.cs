/*
 * Keeps game data on the device through SaveGame, storing each value under its own string key.
 * Every public method goes through the private Save<T> and Load<T>, which call Init the first time
 * to turn on SaveGame.Encode before any read or write. When a key has never been saved, Load
 * returns default(T). Settings and user data then create a fresh object and save it at once, the
 * list and dictionary loaders return empty collections without saving them, and the int loaders
 * read 0. Counters and the match history are read, changed and written back in one call.
 */
using System;
using System.Collections.Generic;
using BayatGames.SaveGameFree;
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Items;
using Common;
using PlayFab.ClientModels;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public static class SaveSystem
    {
        /// <summary>
        /// Upper bound on the match history kept by SaveMatchData; adding an eleventh entry drops
        /// the oldest.
        /// </summary>
        public const int LastMatchesStoredDataCount = 10;

        /// <summary>
        /// Storage keys; renaming one leaves data saved under the old name unreachable, so its
        /// loader falls back to its default.
        /// </summary>
        private const string KeyUserSettings = "UserSettings";
        private const string KeyCoreData = "Core";
        private const string KeyUserData = "UserData";
        private const string KeyInventoryItems = "InventoryItems";
        private const string KeyCatalog = "CatalogItems";
        private const string KeyVirtualCurrencies = "VirtualCurrencies";
        private const string KeyItemInstancesData = "ItemIntancesData";

        private const string TotalIncome = "TotalIncome";
        private const string TotalExpenses = "TotalExpenses";
        private const string MatchCount = "MatchCount";
        private const string MissionsData = "MissionsData";

        /// <summary>
        /// The three parts of the lowest playable version are stored as separate int entries and
        /// are read back together by LoadLowestPlayableVersion.
        /// </summary>
        private const string LowestPlayableVersion1 = "lpv1";
        private const string LowestPlayableVersion2 = "lpv2";
        private const string LowestPlayableVersion3 = "lpv3";

        private const string LastMatchesData = "LastMatchesData";

        private const string Notification24h = "24hNotification";

        /// <summary>
        /// Lets Init run once, on the first Save or Load of any key.
        /// </summary>
        private static bool _isInit;

        #region DataSave

        #region Save

        public static void SaveCoreData(CoreData data)
        {
            Save(KeyCoreData, data);
        }
        
        /// <summary>
        /// No fallback is created here, so when nothing is stored the caller receives
        /// default(CoreData).
        /// </summary>
        public static CoreData LoadCoreData()
        {
            return Load<CoreData>(KeyCoreData);
        }

        public static void SaveSettings(PlayerSettings settings)
        {
            Save(KeyUserSettings, settings);
        }

        public static PlayerSettings LoadSettings()
        {
            // A missing entry gives null, so a new PlayerSettings is made and written at once, and
            // the next load finds it.
            var settings = Load<PlayerSettings>(KeyUserSettings);

            if (settings != null)
                return settings;
            
            settings = new PlayerSettings();
            Debug.Log("Created new player settings.");

            SaveSettings(settings);
            return settings;
        }

        public static void SaveUserData(UserData userData)
        {
            Save(KeyUserData, userData);
        }

        public static UserData LoadUserData()
        {
            // The same create-and-save fallback as settings, so after the first call the key
            // always exists.
            var userData = Load<UserData>(KeyUserData);

            if (userData != null)
                return userData;
            
            userData = new UserData();
            Debug.Log("Created user data with default values.");

            SaveUserData(userData);
            return userData;
        }

        public static void SaveInventoryItems(List<ItemInstance> items)
        {
            Save(KeyInventoryItems, items);
        }

        public static List<ItemInstance> LoadInventoryItems()
        {
            var items = Load<List<ItemInstance>>(KeyInventoryItems);

            // The empty list is not written back, so the key stays absent until SaveInventoryItems
            // is called.
            return items ?? new List<ItemInstance>();
        }

        public static List<ItemInstanceData> LoadItemInstances()
        {
            var items = Load<List<ItemInstanceData>>(KeyItemInstancesData);

            return items ?? new List<ItemInstanceData>();
        }

        public static void SaveItemInstances(List<ItemInstanceData> itemInstancesData)
        {
            Save(KeyItemInstancesData, itemInstancesData);
        }

        public static void SaveCatalog(List<ItemPreview> items)
        {
            Save(KeyCatalog, items);
        }

        public static List<ItemPreview> LoadCatalog()
        {
            var items = Load<List<ItemPreview>>(KeyCatalog);

            return items ?? new List<ItemPreview>();
        }

        public static void SaveVirtualCurrencies(Dictionary<string, int> currencies)
        {
            Save(KeyVirtualCurrencies, currencies);
        }

        public static Dictionary<string, int> LoadVirtualCurrencies()
        {
            var currencies = Load<Dictionary<string, int>>(KeyVirtualCurrencies);

            return currencies ?? new Dictionary<string, int>();
        }

        /// <summary>
        /// Reads the stored count (0 if absent), adds one, saves and returns it; a stored 4 becomes
        /// 5.
        /// </summary>
        public static int IncAndSaveMatchCount()
        {
            var matchCount = LoadMatchCount();

            matchCount++;
            Save(MatchCount, matchCount);
            return matchCount;
        }

        /// <summary>
        /// Adds newIncome to the running total; a total of 100 plus 25 saves and returns 125, and
        /// any int, negative included, is added as given.
        /// </summary>
        public static int SaveIncome(int newIncome)
        {
            var income = LoadIncome();

            income += newIncome;
            Save(TotalIncome, income);
            return income;
        }

        public static int SaveExpenses(int newExpense)
        {
            // Same read-add-save pattern as income, applied to the expenses total.
            var expenses = LoadExpenses();
            expenses += newExpense;
           
            Save(TotalExpenses, expenses);
            return expenses;
        }

        public static void SaveMissionsData(List<MissionLocalData> data)
        {
            Save(MissionsData, data);
        }

        #endregion

        #region Load

        /// <summary>
        /// Reads 0 when no income has been saved yet, since Load returns default(int).
        /// </summary>
        public static int LoadIncome()
        {
            return Load<int>(TotalIncome);
        }

        public static int LoadExpenses()
        {
            return Load<int>(TotalExpenses);
        }

        public static int LoadMatchCount()
        {
            return Load<int>(MatchCount);
        }

        public static List<MissionLocalData> LoadMissionsData()
        {
            // Unlike the other list loaders, this returns null rather than an empty list when
            // nothing has been saved.
            return Load<List<MissionLocalData>>(MissionsData);
        }

        public static Tuple<int, int, int> LoadLowestPlayableVersion()
        {
            // Each missing part reads as 0, so an unsaved version comes back as (0, 0, 0).
            return new Tuple<int, int, int>(
                Load<int>(LowestPlayableVersion1),
                Load<int>(LowestPlayableVersion2),
                Load<int>(LowestPlayableVersion3));
        }

        public static void SaveLowestPlayableVersion(Tuple<int, int, int> version)
        {
            // Writes three separate entries; version must not be null.
            Save(LowestPlayableVersion1, version.Item1);
            Save(LowestPlayableVersion2, version.Item2);
            Save(LowestPlayableVersion3, version.Item3);
        }

        public static void SaveMatchData(PlayerMatchData data)
        {
            // Starts a new queue with capacity 10 if no history exists, enqueues the match and
            // trims to the cap. With 10 stored, the new one makes 11 and the oldest is dequeued,
            // leaving 10 to save.
            var lastMatchesData = LoadLastMatchesData();

            if (lastMatchesData == null)
                lastMatchesData = new Queue<PlayerMatchData>(LastMatchesStoredDataCount);

            lastMatchesData.Enqueue(data);

            if (lastMatchesData.Count > LastMatchesStoredDataCount)
                lastMatchesData.Dequeue();

            Save(LastMatchesData, lastMatchesData);
        }

        public static Queue<PlayerMatchData> LoadLastMatchesData()
        {
            return Load<Queue<PlayerMatchData>>(LastMatchesData);
        }

        #endregion

        #endregion
        
        public static void Save24hNotificationAndroidId(int id)
        {
            Save(Notification24h, id);
        }

        public static int Load24NotificationAndroidId()
        {
            // Returns 0 when no id has been saved.
            return Load<int>(Notification24h);
        }

        private static bool HasKey(string key)
        {
            // Lets Load tell an unsaved key apart from a stored value.
            return SaveGame.Exists(key);
        }

        private static T Load<T>(string key)
        {
            if (!_isInit)
                Init();

            // Only reads from SaveGame when the key exists; otherwise default(T) comes back.
            if (HasKey(key))
                return SaveGame.Load<T>(key);

            return default(T);
        }

        private static void Save<T>(string key, T obj)
        {
            // Runs Init before the first write too, so the Encode setting applies to the first
            // stored value.
            if (!_isInit)
                Init();

            SaveGame.Save(key, obj);
        }

        private static void Init()
        {
            // Reads and writes both pass through Init first, so every value is stored and read
            // with encoding on.
            SaveGame.Encode = true;
            _isInit = true;
        }

        //Конфиг скинов
        public static void SaveStoreSkin(string key, bool isbv)
        {
            // The caller's key is used as is, so it shares one key space with the fixed keys
            // above.
            Save(key, isbv);
        }

        public static bool LoadStoreSkin(string key)
        {
            // A key that was never saved reads as false.
            return Load<bool>(key);
        }


        public static void SaveFreeCurrencyDay(int day)
        {
            Save("freeCurrencyDay", day);
        }

        public static int LoadFreeCurrencyDay()
        {
            return Load<int>("freeCurrencyDay");
        }

        public static void SaveCurrencyDay(string key, int day)
        {
            // Appends the "td" suffix to the caller's key, so key "gold" is stored as "goldtd";
            // LoadCurrencyDay must add the same suffix.
            Save(key + "td", day);
        }

        public static int LoadCurrencyDay(string key)
        {
            return Load<int>(key + "td");
        }
    }
}
