/*
 * Connects a PlayFab login session to the game's account contract. Once enabled, it resolves the
 * PlayFab manager and listens for login and payload changes, copying the name, high scores and
 * crest into the contract's values. It also listens for the contract's commands and sends
 * check-ins, name changes, crest updates and reward claims to the server. Cloud script calls use
 * requests built by CloudScriptRequest, which pins a revision when one is configured. A successful
 * check-in creates the daily reward data and a successful claim clears it, so a claim needs a
 * check-in first; failures are only logged.
 */
#region Imports

using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;
using SyvaNix.SomethingIO.Managers;

#endregion

namespace SyvaNix.SomethingIO.Cloud
{
    public class AccountController : MonoBehaviour
    {
        #region Serialized Properties

        [Header("ЗАМЕТКА! При каждой сборке билда указывать актуальную версию.")]
        [SerializeField] private int _csSpecificVersion;
        [SerializeField] private bool _forceUseSpecificVersion;

        #endregion

        #region Constants

        /// <summary>
        /// These constants are sent as the FunctionName of each cloud script request.
        /// </summary>
        private const string UPDATE_CREST_ACTION = "updateCrest";

        private const string CHECK_IN_ACTION = "CheckIn";

        private const string GET_MATCH_REWARD = "getMatchReward";
        private const string GET_DAILY_REWARD = "getDailyReward";

        #endregion

        #region Fields

        /// <summary>
        /// Holds the last payload seen, set by both the login and payload handlers; the getter
        /// helpers read its PlayerProfile, so callers check that it is non-null first.
        /// </summary>
        private PlayFab.ClientModels.GetPlayerCombinedInfoResultPayload _payload;

        private readonly UniRx.CompositeDisposable _lifeTimeDisposables = new UniRx.CompositeDisposable();

        private SyvaNix.SomethingIO.Managers.CPlayFabManager _playFab;
        private CAccountController _contract;

        /// <summary>
        /// Stays null until a check-in succeeds and is cleared after a daily reward claim succeeds;
        /// ExecuteGetDailyReward does nothing while it is null.
        /// </summary>
        private PF_DailyRewardData _dailyRewardData;

        private PlayFab.ClientModels.CloudScriptRevisionOption _revisionOption;

        #endregion

        #region Methods

        private void Awake()
        {
            // For example, 0 gives Live with no revision number, and 5 gives Specific, so every
            // request asks for revision 5.
            if (_csSpecificVersion > 0) _revisionOption = CloudScriptRevisionOption.Specific;
            else _revisionOption = CloudScriptRevisionOption.Live;
        }

        private async void OnEnable()
        {
            // Both fields are set before any subscription, because every handler below reads them.
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();
            _contract = _playFab.Account;

            // The login handler ignores the event value and reads the manager's current payload
            // instead.
            _playFab.OnLogin.Subscribe(_ => OnLoginHandler()).AddTo(_lifeTimeDisposables);
            _playFab.Payload.Subscribe(OnPayloadChangedHandler).AddTo(_lifeTimeDisposables);

            _contract.CheckIn.Subscribe(_ => CheckIn()).AddTo(_lifeTimeDisposables);
            _contract.UpdateCrestID.Subscribe(UpdateCrestID).AddTo(_lifeTimeDisposables);
            _contract.UpdatePlayerName.Subscribe(UpdateUserTitleDisplayName).AddTo(_lifeTimeDisposables);
            _contract.ExecuteGetMatchReward.Subscribe(ExecuteGetMatchReward).AddTo(_lifeTimeDisposables);
            _contract.ExecuteGetDailyReward.Subscribe(ExecuteGetDailyReward).AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            // Clear, not Dispose, so the group stays usable and a second OnEnable on this same
            // object subscribes again.
            _lifeTimeDisposables.Clear();
        }

        private void OnLoginHandler()
        {
            // There are three cases: a missing profile and a profile without tags both reset to
            // new-player defaults, and any other profile fills the contract from its data.
            _payload = _playFab.Payload.Value;

            if (_payload.PlayerProfile != null)
            {
                if (_payload.PlayerProfile.Tags == null || _payload.PlayerProfile.Tags.Count == 0) // Значит это "обнуленный" игрок.
                {
                    Debug.LogWarning("Detected reseated player profile! Create new data.");
                    InitNewPlayerProfile();

                    return;
                }

                // An empty name falls back to "Player"; any other name goes through
                // CorrectPlayerName before it is shown.
                _contract.DisplayName.Value = string.IsNullOrEmpty(_payload.PlayerProfile.DisplayName) ? "Player" : App.Miscellaneous.CorrectPlayerName(_payload.PlayerProfile.DisplayName);
                _contract.Highscore.Value = GetHighscoreFromPayload();
                _contract.HighscoreSingle.Value = GetHighscoreSingleFromPayload();

                _contract.CrestID.Value = GetCrestIdFromPayload();
            }
            else
            {
                InitNewPlayerProfile();
            }
        }

        private void OnPayloadChangedHandler(GetPlayerCombinedInfoResultPayload payload)
        {
            // Payload changes that arrive before login are dropped, so _payload still holds the
            // earlier value.
            if (_playFab == null || !_playFab.IsLogged) return;

            _payload = payload;

            // Only the two scores are refreshed here; the name and crest change only on login or
            // through their own commands.
            if (_payload.PlayerProfile == null) return;

            _contract.Highscore.Value = GetHighscoreFromPayload();
            _contract.HighscoreSingle.Value = GetHighscoreSingleFromPayload();
        }

        private async void InitNewPlayerProfile()
        {
            // These are the local defaults; the check-in, crest update and save below push the new
            // profile to the server and to local storage.
            _contract.DisplayName.Value = "Player";
            _contract.Highscore.Value = default;
            _contract.HighscoreSingle.Value = default;
            _contract.CrestID.Value = "C01";

            // This goes through the contract command, so it reaches CheckIn by way of the
            // subscription made in OnEnable.
            _contract.CheckIn.Execute();
            UpdateCrestID("C01");

            // The method is async void, so the caller returns before the save runs, once the
            // manager resolves.
            CUserDataManager uDataManager = await App.Common.ResolveAsync<CUserDataManager>();
            uDataManager.SaveUserData.Execute();
        }

        private void CheckIn()
        {
            if (!_playFab.IsLogged) return;

            PlayFab.PlayFabClientAPI.ExecuteCloudScript(
                CloudScriptRequest(CHECK_IN_ACTION),
                result =>
                {
                    // A null result leaves the earlier CheckInResult and _dailyRewardData in
                    // place.
                    if (result.FunctionResult == null)
                    {
                        Debug.LogError("CheckIn result is NULL!");
                        return;
                    }
                    
                    // The cloud script result is turned back into text and parsed as JSON; only
                    // Streak is used in this class.
                    PF_CheckInResult checkInResult = JsonConvert.DeserializeObject<PF_CheckInResult>(result.FunctionResult.ToString());
                    _contract.CheckInResult.Value = checkInResult;

                    // для checkin, обрабатываемого в игре DailyReward
                    _dailyRewardData = new PF_DailyRewardData { Streak = checkInResult.Streak, Rewarded = false}; 
                }, PlayFabErrorHandler);
        }

        private void UpdateUserTitleDisplayName(string newName)
        {
            if (!_playFab.IsLogged) return;

            // The allowed length is 3 to 12 characters inclusive: "ab" and a 13-character name are
            // rejected, "abc" is accepted.
            if (!AppropriatePlayerName(newName))
            {
                Debug.LogError("Player name not appropriate for rules. Must be between 3 and 12 characters.");
                return;
            }

            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest
            {
                DisplayName = newName
            }, result =>
            {
                Debug.Log("User display name successfully changed, new: " + result.DisplayName);
                // The name is taken from the server's reply, not from the requested value.
                _contract.DisplayName.Value = App.Miscellaneous.CorrectPlayerName(result.DisplayName);
            }, PlayFabErrorHandler);
        }

        // Для CrestSystem
        private void UpdateCrestID(string currentCrest)
        {
            if (!_playFab.IsLogged) return;

            // Newtonsoft turns the plain string into a JSON string literal, so "C01" is sent with
            // its quotes.
            string crestJson = JsonConvert.SerializeObject(currentCrest);

            PlayFab.PlayFabClientAPI.ExecuteCloudScript(
                CloudScriptRequest(UPDATE_CREST_ACTION, crestJson),
                result =>
                {
                    // The local crest changes only after the server accepts it; on failure the old
                    // value stays.
                    _contract.CrestID.Value = currentCrest;
                    Debug.Log("Successfully updated player crest id on PlayFab!");
                }, PlayFabErrorHandler);
        }

        private void ExecuteGetMatchReward(PF_MatchResult pfMatchResult)
        {
            if (!_playFab.IsLogged) return;

            var pfMatchResultData = JsonConvert.SerializeObject(pfMatchResult);

            // PlayStream event logging is on for this call, and a successful result is ignored.
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(
                CloudScriptRequest(GET_MATCH_REWARD, pfMatchResultData, true), 
                result => { }, 
                PlayFabErrorHandler);
        }

        private void ExecuteGetDailyReward(bool rewarded)
        {
            if (!_playFab.IsLogged || _dailyRewardData == null) return;

            // A negative streak stops the claim before any statistics or server call.
            if(_dailyRewardData.Streak < 0)
            {
                Debug.LogError("DailyReward error! Login streak can't be less than 0!");
                return;
            }

            // The statistics event is sent before the server call, whatever that call's outcome.
            StatsManager.SendGetDailyReward(_dailyRewardData.Streak);

            // Rewarded is written into the stored data, so on failure the changed value stays for
            // the next attempt.
            _dailyRewardData.Rewarded = rewarded;
            var dailyRewardJson = JsonConvert.SerializeObject(_dailyRewardData);

            PlayFab.PlayFabClientAPI.ExecuteCloudScript(
                CloudScriptRequest(GET_DAILY_REWARD, dailyRewardJson, true),
                result => 
                {
                    // Clearing the data blocks repeated claims; the check-in that follows creates
                    // new data, and the payload refresh updates the scores through
                    // OnPayloadChangedHandler.
                    _dailyRewardData = null;
                    _contract.CheckIn.Execute();
                    _playFab.UpdatePayload.Execute();
                }, 
                PlayFabErrorHandler);
        }

        #endregion

        #region Common Methods

        private void PlayFabErrorHandler(PlayFab.PlayFabError error)
        {
            // Failures are only logged, and no local value is rolled back.
            Debug.LogError(error.GenerateErrorReport());
        }

        private bool AppropriatePlayerName(string newName)
        {
            if (string.IsNullOrEmpty(newName)) return false;
            if (newName.Length < 3) return false;
            if (newName.Length > 12) return false;

            return true;
        }

        private int GetHighscoreFromPayload()
        {
            if (_payload.PlayerProfile.Statistics != null && _payload.PlayerProfile.Statistics.Count > 0)
            {
                // The statistic is found by name against the enum's name; List.Find returns null
                // when none matches, which gives 0.
                StatisticModel highscoreStat = _payload.PlayerProfile.Statistics.Find(s => s.Name == StatisticNameEnum.Highscore.ToString());

                if (highscoreStat == null) return default;
                return highscoreStat.Value;
            }
            else
            {
                return default;
            }
        }

        private int GetHighscoreSingleFromPayload()
        {
            if (_payload.PlayerProfile.Statistics != null && _payload.PlayerProfile.Statistics.Count > 0)
            {
                // The lookup is the same as GetHighscoreFromPayload but for the single-mode
                // statistic; a missing list or a missing statistic gives 0.
                StatisticModel highscoreStat = _payload.PlayerProfile.Statistics.Find(s => s.Name == StatisticNameEnum.Highscore_Single.ToString());

                if (highscoreStat == null) return default;
                return highscoreStat.Value;
            }
            else
            {
                return default;
            }
        }

        private string GetCrestIdFromPayload()
        {
            if (_payload.PlayerProfile.Tags != null && _payload.PlayerProfile.Tags.Count > 0)
            {
                // The crest is the first tag's value with its first 11 characters dropped.
                string tag = _payload.PlayerProfile.Tags[0].TagValue;
                return tag.Substring(11);
            }
            else
            {
                // With no tags, the crest comes from the user data manager, resolved synchronously
                // here. That value is also pushed to the server through the contract's
                // UpdateCrestID command.
                var crestDataManager = App.Common.Resolve<CUserDataManager>();
                _contract.UpdateCrestID.Execute(crestDataManager.CrestID.Value);

                return crestDataManager.CrestID.Value;
            }
        }

        private PlayFab.ClientModels.ExecuteCloudScriptRequest CloudScriptRequest(string functionName, object functionParams = null, bool logEvent = false)
        {
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest
            {
                FunctionName = functionName,
                FunctionParameter = functionParams,
                GeneratePlayStreamEvent = logEvent,
                RevisionSelection = _revisionOption,
            };

            // SpecificRevision is set only for pinned requests; Live requests leave it unset.
            if(_revisionOption == CloudScriptRevisionOption.Specific)
            {
                request.SpecificRevision = _csSpecificVersion;
            }

            return request;
        }

        #endregion
    }

    #region PF Result Types

    /// <summary>
    /// This is parsed from the check-in cloud script result by Newtonsoft, which matches these
    /// property names to the JSON keys.
    /// </summary>
    public class PF_CheckInResult
    {
        public int Streak { get; set; }
        public bool Eligible { get; set; }
        public string NextGrant { get; set; }
        public int Reward { get; set; }
    }

    /// <summary>
    /// This is serialized to JSON as the parameter of the match reward cloud script call.
    /// </summary>
    public class PF_MatchResult
    {
        public int Place { get; set; }
        public bool Rewarded { get; set; }
        public string GameMode { get; set; }
        public int PlaceForFixedReward { get; set; }
    }

    /// <summary>
    /// CheckIn creates this with the current streak, and the daily reward claim sends it after
    /// setting Rewarded.
    /// </summary>
    public class PF_DailyRewardData
    {
        public int Streak { get; set; }
        public bool Rewarded { get; set; }
    }

    #endregion
}
