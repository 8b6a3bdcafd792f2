/*
 * Declares a contract that exposes PlayFab login state, remote core data, the player ID and the
 * combined-info payload as reactive outputs, takes LoadSettings and UpdatePayload as input
 * commands, and hands out sub-controllers for leaderboard, statistics, account, missions, store
 * and inventory. The sub-controllers are resolved once in Initialize, so their properties stay
 * null until it has run.
 */
using SyvaNix.SomethingIO.Cloud;
using Common;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
	public class CPlayFabManager : Contract<CPlayFabManager>
	{
		[Output] public readonly ReactiveProperty<PlayFabManager.LoginState> LoginState 
			= new ReactiveProperty<PlayFabManager.LoginState>();
		[Output] public readonly ReactiveProperty<CoreData> RemoteCoreData 
			= new ReactiveProperty<CoreData>();
		/// <summary>
		/// Unlike the readonly outputs around it, this field has no initializer, so it holds null
		/// until something assigns it.
		/// </summary>
		[Output] public ReadOnlyReactiveProperty<bool> LoginWithNewProfile;

		[Input] public readonly ReactiveCommand LoadSettings = new ReactiveCommand();
		[Output] public readonly ReactiveCommand OnLogin = new ReactiveCommand();
		[Input] public readonly ReactiveCommand UpdatePayload = new ReactiveCommand();

		[Output] public readonly ReactiveProperty<GetPlayerCombinedInfoResultPayload> Payload
			= new ReactiveProperty<GetPlayerCombinedInfoResultPayload>();
		[Output] public readonly StringReactiveProperty PlayFabID = new StringReactiveProperty();
		[Output] public CLeaderboardController Leaderboard { get; private set; }
		[Output] public CStatisticController Statistics { get; private set; }
		[Output] public CAccountController Account { get; private set; }
		[Output] public CMissionController Missions { get; private set; }
		[Output] public CStoreController Store { get; private set; }
		[Output] public CUserInventory UserInventory { get; private set; }
		/// <summary>
		/// Both conditions must hold: an active SDK client session alone, or LoginState at Logged
		/// alone, gives false.
		/// </summary>
		[Output] public bool IsLogged => PlayFabClientAPI.IsClientLoggedIn() && LoginState.Value == PlayFabManager.LoginState.Logged;


		protected override void Initialize()
		{
			Leaderboard = GetSub<CLeaderboardController>();
			Statistics = GetSub<CStatisticController>();
			Account = GetSub<CAccountController>();
			Missions = GetSub<CMissionController>();
			Store = GetSub<CStoreController>();
			UserInventory = GetSub<CUserInventory>();
		}
	}
}
