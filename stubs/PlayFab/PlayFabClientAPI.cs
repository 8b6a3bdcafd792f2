// Stand-in for PlayFab's client API (PlayFabClientAPI): every call is answered by the stand-in PlayFabServer, or by a connection error while the network is down, and its callback runs a frame later, as from a server.
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine.Networking;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        // The player this client is signed in as; null before the first login.
        private static PlayFabServer.Player _session;

        public static bool IsClientLoggedIn()
        {
            return _session != null;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login("Android:" + request.AndroidDeviceId, request.CreateAccount), resultCallback, errorCallback);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login("IOS:" + request.DeviceId, request.CreateAccount), resultCallback, errorCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => Login("Custom:" + request.CustomId, request.CreateAccount), resultCallback, errorCallback);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request,
            Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetPlayerCombinedInfoResult
            {
                InfoResultPayload = PlayFabServer.Payload(Session())
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request,
            Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new UpdateUserTitleDisplayNameResult
            {
                DisplayName = PlayFabServer.SetDisplayName(Session(), request.DisplayName)
            }, resultCallback, errorCallback);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request,
            Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                PlayFabServer.Player player = Session();
                PlayFabServer.AddCurrency(player, request.VirtualCurrency, request.Amount);

                return new ModifyUserVirtualCurrencyResult
                {
                    VirtualCurrency = request.VirtualCurrency,
                    BalanceChange = request.Amount,
                    Balance = player.Currencies[request.VirtualCurrency]
                };
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request,
            Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new ExecuteCloudScriptResult
            {
                FunctionResult = PlayFabServer.RunCloudScript(Session(), request.FunctionName, request.FunctionParameter)
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// As the non-generic call, but FunctionResult holds the script's answer read as TOut.
        /// </summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request,
            Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                string json = PlayFabServer.RunCloudScript(Session(), request.FunctionName, request.FunctionParameter);

                return new ExecuteCloudScriptResult
                {
                    FunctionResult = json == null ? default(TOut) : JsonConvert.DeserializeObject<TOut>(json)
                };
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// This stub ignores customData and extraHeaders; PlayFab hands customData back on the
        /// result and sends the headers with the request.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request,
            Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(() =>
            {
                PlayFabServer.UpdateStatistics(Session(), request.Statistics);
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request,
            Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetLeaderboardResult
            {
                Leaderboard = PlayFabServer.Leaderboard(Session(), request.StatisticName, request.MaxResultsCount ?? 10, false)
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request,
            Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = PlayFabServer.Leaderboard(Session(), request.StatisticName, request.MaxResultsCount ?? 10, true)
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request,
            Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // This stub ignores CatalogVersion, so every version yields the same catalog; PlayFab
            // returns the items of the version named.
            Call(() =>
            {
                Session();
                return new GetCatalogItemsResult { Catalog = PlayFabServer.CatalogCopy() };
            }, resultCallback, errorCallback);
        }

        public static void PurchaseItem(PurchaseItemRequest request,
            Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // This stub ignores StoreId and CatalogVersion, so the price is always checked against
            // the catalog's; PlayFab uses the named store's price.
            Call(() => new PurchaseItemResult
            {
                Items = PlayFabServer.Purchase(Session(), request.ItemId, request.VirtualCurrency, request.Price)
            }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request,
            Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() =>
            {
                Session();
                // This stub always gives an empty dictionary, whatever title data PlayFab would
                // hold.
                return new GetTitleDataResult { Data = new Dictionary<string, string>() };
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// No store receipt is genuine here, so validation always refuses.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request,
            Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call<ValidateGooglePlayPurchaseResult>(() => throw RefuseReceipt(), resultCallback, errorCallback);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request,
            Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call<ValidateIOSReceiptResult>(() => throw RefuseReceipt(), resultCallback, errorCallback);
        }

        internal static void SignOut()
        {
            _session = null;
        }

        private static LoginResult Login(string loginKey, bool? createAccount)
        {
            PlayFabServer.Player player = PlayFabServer.Login(loginKey, createAccount == true);
            _session = player;

            return new LoginResult
            {
                PlayFabId = player.PlayFabId,
                InfoResultPayload = PlayFabServer.Payload(player)
            };
        }

        private static PlayFabServer.Player Session()
        {
            // Before a login, this stub sends NotAuthenticated to the error callback; PlayFab's
            // client API throws a PlayFabException at the call instead.
            if (_session == null)
                throw new PlayFabServer.Refusal(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method.");

            return _session;
        }

        private static PlayFabServer.Refusal RefuseReceipt()
        {
            Session();
            return new PlayFabServer.Refusal(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid.");
        }

        /// <summary>
        /// The server handles the request at once, unless the network is down; the answer goes to
        /// the context current at call time (the engine's frame loop, so it runs on a later frame),
        /// or straight back if there is none.
        /// </summary>
        private static void Call<TResult>(Func<TResult> handle,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Action answer;

            try
            {
                // This stub checks no title id; PlayFab's client API refuses every call while
                // PlayFabSettings.TitleId is unset.
                if (Reachability.Offline)
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.ConnectionError, "Cannot resolve destination host");

                PlayFabServer.Open();
                TResult result = handle();
                PlayFabServer.Store();
                answer = () => resultCallback?.Invoke(result);
            }
            catch (PlayFabServer.Refusal refusal)
            {
                var error = new PlayFabError { Error = refusal.Code, ErrorMessage = refusal.Message };
                answer = () => errorCallback?.Invoke(error);
            }

            if (context == null)
                answer();
            else
                context.Post(_ => answer(), null);
        }
    }
}
