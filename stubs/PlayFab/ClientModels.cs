// Stand-in for PlayFab's client models (PlayFab.ClientModels): the requests, results and data types the game's calls use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    // Account

    public class LoginWithAndroidDeviceIDRequest
    {
        public bool? CreateAccount;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public bool? CreateAccount;
        public string DeviceId;
        public string DeviceModel;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithCustomIDRequest
    {
        public bool? CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// This stub has no SessionTicket or NewlyCreated, so a caller cannot tell a new account from
    /// an old one; PlayFab's LoginResult carries both.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    // Player data

    /// <summary>
    /// Set in the inspector in the game. The stand-in server always answers with the whole
    /// payload (profile with name, tags and statistics, inventory, virtual currency), so it has
    /// nothing to choose.
    /// </summary>
    [Serializable]
    public class GetPlayerCombinedInfoRequestParams
    {
    }

    public class GetPlayerCombinedInfoRequest
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
        public List<TagModel> Tags;
        public List<StatisticModel> Statistics;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    // Statistics and leaderboards

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    /// <summary>
    /// Set in the inspector in the game. Leaderboard entries from the stand-in server always carry
    /// the name and tags.
    /// </summary>
    [Serializable]
    public class PlayerProfileViewConstraints
    {
    }

    /// <summary>
    /// This stub has no StartPosition, so the top list always starts at first place; PlayFab's
    /// request requires one.
    /// </summary>
    public class GetLeaderboardRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    // Cloud script

    public enum CloudScriptRevisionOption
    {
        Live,
        Specific
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    /// <summary>
    /// This stub has only FunctionResult; PlayFab's result also carries Error and Logs, and a
    /// script that fails reports itself there.
    /// </summary>
    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
    }

    // Catalog, inventory and purchases

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    /// <summary>
    /// PlayFab's CatalogItem also has Description, Tags and CustomData; catalog JSON read into this
    /// class drops them.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemConsumableInfo Consumable;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    /// <summary>
    /// PlayFab's ItemInstance also has fields such as RemainingUses, PurchaseDate and CustomData,
    /// which this stub lacks.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string StoreId;
        public string VirtualCurrency;
        public int Price;
        public string CatalogVersion;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult
    {
    }

    public class ValidateIOSReceiptRequest
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult
    {
    }

    // Title data

    public class GetTitleDataRequest
    {
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }
}
