/*
 * Logs the player into PlayFab and keeps a shared CPlayFabManager contract in step with the
 * server. Awake picks the title id. OnEnable wires the contract's commands to PlayFab calls and
 * registers the contract. It then waits for the network manager and starts a login whenever the
 * internet becomes connected while the player is not logged in. Both a login and a payload refresh
 * write the player's combined info into the contract's Payload, whose subscriber copies the
 * inventory and the "CO" balance into UserInventory. All subscriptions live in one
 * CompositeDisposable that OnDisable clears.
 */
using System;
using Common;
using UniRx;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Encoders;

namespace SyvaNix.SomethingIO.Managers
{
    public class PlayFabManager : MonoBehaviour
    {
        /// <summary>
        /// Published through the contract's LoginState. Error and NotReachable are left behind on
        /// the next Connected status, which retries the login.
        /// </summary>
        public enum LoginState
        {
            None,
            Logged,
            Error,
            NotReachable
        }

        public enum TitleEnum
        {
            Development,
            Release
        }

        readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Starts as the value of _testFirstLaunch and reaches the contract only as a read-only
        /// view.
        /// </summary>
        readonly BoolReactiveProperty _loginWithNewProfile = new BoolReactiveProperty();

        const string DEVELOPMENT_TITLE = "YOUR_DEVELOPMENT_TITLE_ID";
        const string RELEASE_TITLE = "YOUR_RELEASE_TITLE_ID";

        /// <summary>
        /// Read in Awake to choose the title id that PlayFab calls go to. A value outside the enum
        /// leaves PlayFabSettings.TitleId untouched.
        /// </summary>
        [SerializeField] TitleEnum _titleType;
        [SerializeField] GetPlayerCombinedInfoRequestParams _loginRequestParams;

        /// <summary>
        /// When set, each login uses a fresh random custom id with CreateAccount on, so every
        /// launch gets a new account.
        /// </summary>
        [Header("WARNING! This field use only for test.")]
        [SerializeField] bool _testFirstLaunch;
        /// <summary>
        /// A non-empty value also switches login to the custom-id path, using this value as the id.
        /// </summary>
        [SerializeField] string _customId;

        CPlayFabManager _contract;

        /// <summary>
        /// Runs before OnEnable on the same object, so the title id is in place before any login
        /// can start.
        /// </summary>
        void Awake()
        {
            _loginWithNewProfile.Value = _testFirstLaunch;

            switch (_titleType)
            {
                case (TitleEnum.Development):
                    PlayFabSettings.TitleId = DEVELOPMENT_TITLE;
                    break;
                case (TitleEnum.Release):
                    PlayFabSettings.TitleId = RELEASE_TITLE;
                    break;
            }
        }

        private async void OnEnable()
        {
            _contract = this.Get<CPlayFabManager>();

            _contract.LoginWithNewProfile = _loginWithNewProfile.ToReadOnlyReactiveProperty();

            _contract.LoadSettings
                .Subscribe(_ => { LoadSettingsFromTitleData(); })
                .AddTo(_lifetimeDisposables);

            _contract.UpdatePayload
                .Subscribe(_ => { UpdatePayload(); })
                .AddTo(_lifetimeDisposables);

            // Every payload refreshes the inventory contract before the other payload readers run.
            _contract.Payload
                .Where(payload => payload != null)
                .Subscribe(payload =>
                {
                    _contract.UserInventory.Items.Clear();
                    _contract.UserInventory.Items.AddRange(payload.UserInventory);
                    // The payload must carry a "CO" entry. The dictionary indexer throws when it
                    // is missing, and then InventoryUpdated is not raised.
                    _contract.UserInventory.SoftCurrency.Value = payload.UserVirtualCurrency["CO"];
                    _contract.UserInventory.InventoryUpdated.Execute();
                })
                .AddTo(_lifetimeDisposables);

            // Coins the device holds beyond the server's balance are added on the server.
            _contract.UserInventory.SyncSoftCurrency
                .Subscribe(diff => PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest
                {
                    VirtualCurrency = "CO",
                    Amount = diff
                }, result => UpdatePayload(), error => Debug.LogError(error.GenerateErrorReport())))
                .AddTo(_lifetimeDisposables);

            // Registered only after its commands are subscribed, so anything that resolves the
            // contract finds them already handled.
            App.Common.Register(_contract);

            var network = await App.Common.ResolveAsync<CNetworkManager>();
            // The await may finish after the component was disabled, when OnDisable has already
            // cleared the disposables. Subscribing at that point would add a subscription that
            // nothing clears until the next disable.
            if (!isActiveAndEnabled) return;
            network.InternetStatus
                .Subscribe(s =>
                {
                    switch (s)
                    {
                        case (NetworkManager.InternetStatus.None): break;
                        case (NetworkManager.InternetStatus.NotReachable):
                            _contract.LoginState.Value = LoginState.NotReachable;
                            break;
                        case (NetworkManager.InternetStatus.Connected):
                            // Guarding on Logged lets a reconnect retry after an Error or
                            // NotReachable state without logging in a second time.
                            if (_contract.LoginState.Value != LoginState.Logged)
                                TryLoginToPlayFab();
                            break;
                    }
                })
                .AddTo(_lifetimeDisposables);
        }

        void OnDisable()
        {
            // Clear, not Dispose: the disposable stays usable, so enabling this component again
            // subscribes everything OnEnable adds.
            _lifetimeDisposables.Clear();
        }

        void LoadSettingsFromTitleData()
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
            {
                // Debug builds read the Core_DEBUG entry and other builds read Core_RELEASE. The
                // entry must exist, since the indexer throws otherwise.
                var dataKey = Debug.isDebugBuild ? "Core_DEBUG" : "Core_RELEASE";
                var encodeString = result.Data[dataKey];
                // The stored value is encoded with the SaveGame encoder and password, and the
                // decoded text is JSON for CoreData. On a failed request RemoteCoreData keeps its
                // previous value.
                var decodeString = SaveGame.Encoder.Decode(encodeString, SaveGame.EncodePassword);
                _contract.RemoteCoreData.Value = JsonConvert.DeserializeObject<CoreData>(decodeString);
            }, error =>
            {
                Debug.Log("Got error getting titleData:");
                Debug.Log(error.GenerateErrorReport());
            });
        }

        /// <summary>
        /// Both login paths share these handlers, so a successful login fills Payload before
        /// LoginState changes and OnLogin fires.
        /// </summary>
        void TryLoginToPlayFab()
        {
            Action<LoginResult> responseHandler = result =>
            {
                // Setting Payload first runs the inventory subscriber synchronously, so OnLogin
                // listeners already see the updated inventory.
                _contract.Payload.Value = result.InfoResultPayload;
                _contract.PlayFabID.Value = result.PlayFabId;
                _contract.LoginState.Value = LoginState.Logged;
                _contract.OnLogin.Execute();
            };

            Action<PlayFabError> errorHandler = error =>
            {
                _contract.LoginState.Value = LoginState.Error;
                Debug.LogError($"Failed to login into PlayFab: {error.ErrorMessage}");
            };

            // Either test field routes the login to the custom-id path; otherwise the Android
            // device id is used.
            if (_testFirstLaunch || !string.IsNullOrEmpty(_customId))
            {
                Debug.LogError("LOGIN WITH CUSTOM ID FOR TEST!");
                OtherLogin(responseHandler, errorHandler);
                return;
            }

            AndroidLogin(responseHandler, errorHandler);
        }

        void AndroidLogin(Action<LoginResult> responseHandler, Action<PlayFabError> errorHandler)
        {
            // CreateAccount lets the first login from a device create the account, and later
            // logins with the same device id reach that same account.
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest
            {
                CreateAccount = true,
                AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                AndroidDevice = SystemInfo.deviceModel,
                InfoRequestParameters = _loginRequestParams
            }, responseHandler, errorHandler);
        }

        void IOSLogin(Action<LoginResult> responseHandler, Action<PlayFabError> errorHandler)
        {
            PlayFabClientAPI.LoginWithIOSDeviceID(new LoginWithIOSDeviceIDRequest
            {
                CreateAccount = true,
                DeviceId = SystemInfo.deviceUniqueIdentifier,
                DeviceModel = SystemInfo.deviceModel,
                InfoRequestParameters = _loginRequestParams
            }, responseHandler, errorHandler);
        }

        void OtherLogin(Action<LoginResult> responseHandler, Action<PlayFabError> errorHandler)
        {
            var customId = string.Empty;

            // A random 8-character id differs on each call, so every login with this flag creates
            // a new account.
            if (_testFirstLaunch)
            {
                customId = App.Miscellaneous.RandomString(8);
            }
            else
            {
                customId = string.IsNullOrEmpty(_customId) ? "1" : _customId;
            }

            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                CreateAccount = true,
                CustomId = customId,
                InfoRequestParameters = _loginRequestParams
            }, responseHandler, errorHandler);
        }

        void UpdatePayload()
        {
            // A refresh needs a session, so calls made before login are dropped rather than
            // queued.
            if (!_contract.IsLogged)
                return;

            PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest
            {
                InfoRequestParameters = _loginRequestParams
            }, result =>
            {
                // Writing Payload drives the inventory subscriber set up in OnEnable. On error the
                // old payload stays.
                _contract.Payload.Value = result.InfoResultPayload;
                Debug.Log("Successfully updated player info payload!");
            }, error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
        }
    }
}
