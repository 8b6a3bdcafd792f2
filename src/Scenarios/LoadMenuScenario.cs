/*
 * Runs the switch into the menu: it shows the loading screen, waits for an internet status above
 * None if there is none, and waits for a login state past None. It then turns off in-game managers
 * and systems, loads the menu scene, and sets the camera and music once loading reports full
 * progress. The referrer decides whether a notification is scheduled or gold-per-match stats are
 * sent. It ends on the comics or the main menu, and after a match with a connected network it may
 * open the store on a chosen skin.
 */
namespace SyvaNix.SomethingIO.Scenarios
{
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
    using UnityEngine;
    using App;
	using Common;
	using Items;
	using Managers;
	using Systems;
	using UI;

	public class LoadMenuScenario : Scenario<LoadMenuReferrer>
	{
		private void Awake()
		{
			Debug.Log("zys--------------------------------100000000019999");
		}

        /// <summary>
        /// Because this is async void, the caller cannot await it or catch its errors; each await
        /// below resumes the steps strictly in order.
        /// </summary>
        public override async void Run(LoadMenuReferrer referrer)
		{
			Debug.Log("zys2------------------------001");
            CUIManager uiManager = await Common.ResolveAsync<CUIManager>();
            CMain main = Common.Resolve<CMain>();
            CConfig config = Common.Resolve<CConfig>();

            uiManager.ShowMenu.Execute(Menus.Loading);
            Debug.Log("zys2------------------------002");

			CNetworkManager network = await Common.ResolveAsync<CNetworkManager>();
			Debug.Log("zys2------------------------003");
            if (network.InternetStatus.Value == NetworkManager.InternetStatus.None)
            {
                Debug.Log("zys2------------------------004");
				// Starts a connection recheck for the configured duration; the await below waits
				// for its result.
				network.UpdateConnectionStatus.Execute(config.Core.DurationCheckOnLoadMenu);
				// Completes on the first status above None, so any better status resumes
				// the flow and the subscription ends after one value.
				await network.InternetStatus.Where(s => s > NetworkManager.InternetStatus.None).First();
				Debug.Log("zys2------------------------005");
            }

			Debug.Log("zys2------------------------006");
			CPlayFabManager playfab = await Common.ResolveAsync<CPlayFabManager>();
			// Resumes as soon as the login state moves past None, without checking which state
			// it reached.
			await playfab.LoginState.Where(state => state > PlayFabManager.LoginState.None).First();
            
            main.SetIngameManagersActive.Execute(false);
            main.SetIngameSystemsActive.Execute(false);

            // Resumes on the first tick of a two-frame interval, so the scene load starts at least
            // a frame after the in-game managers and systems are turned off.
            await Observable.IntervalFrame(2).First();
            main.Scenes.Load.Execute(Scenes.Menu);
        
            // The camera, music and menu windows are set up only after the scene load reports
            // progress of 1 or more.
            await main.Scenes.Progress.Where(val => val >= 1f).First();

			Common.Resolve<CCameraManager>().SetMenuCamera.Execute();

			CAudio audio = await Common.ResolveAsync<CAudio>();
            Debug.Log("zys2------------------------007");
			audio.PlayMenuTheme.Execute();

			Debug.Log("zys2------------------------008");
			if (referrer == LoadMenuReferrer.BootScreen)
            {
				Debug.Log("zys2------------------------009");
				Common.Resolve<CNotificationManager>().ScheduleNew24hNotification.Execute();
				Debug.Log("zys2------------------------013");
			}
			else
			{
				Debug.Log("zys2------------------------014");
				StatsManager.SendGoldPerMatch(SaveSystem.LoadIncome(), SaveSystem.LoadMatchCount());
				Debug.Log("zys2------------------------015");
			}

			Debug.Log("zys2------------------------016");
			uiManager.LoadInMenuWindows.Execute();
			uiManager.CloseCurrentMenu.Execute(false);

            CUserDataManager userDataManager = await Common.ResolveAsync<CUserDataManager>();
			Debug.Log("zys2------------------------017");
			if (!userDataManager.ComicsViewed.Value)
			{
				uiManager.Comics.Show.Execute();
			}
			else
			{
				uiManager.ShowMenu.Execute(Menus.MainMenu);
			}

			Debug.Log("zys2------------------------018");
			StatsManager.CheckMissions();
            // Reads the network status as it is now, not the value seen at the start.
            if (referrer == LoadMenuReferrer.MatchFinish && network.InternetStatus.Value ==  NetworkManager.InternetStatus.Connected)
            {
                CheckShowSkinsWindow(userDataManager, uiManager);
            }
			Debug.Log("zys2------------------------019");
		}
		
		/// <summary>
		/// Buyable skins come first: unlocked, not real-money only, and priced within the current
		/// soft currency. Without one, a real-money skin or any skin is shown, but only on some
		/// match counts.
		/// </summary>
		private void CheckShowSkinsWindow(CUserDataManager userData, CUIManager uiManager)
		{
			var skins = BuildSkinItems();
			// An empty catalog ends the check without touching the UI.
			if (skins == null || skins.Count <= 0) return;

			var itemsWhichUserCanBuy = skins.Where(s => s.State == ItemStoreState.Unlocked && s.Price <= userData.SoftCurrency.Value && !s.IsOnlyForRealMoney).ToList();
			if (itemsWhichUserCanBuy.Count > 0)
			{
				uiManager.HideCurrentMenu.Execute();
				uiManager.Store.ShowSkinsAndSelect.Execute(itemsWhichUserCanBuy.RandomElement().Id);
			}
			else
			{
				var matchCount = SaveSystem.LoadMatchCount();
				// For example, a count of 4 gives remainder 1 and returns with nothing shown,
				// while 3, 6 or 0 continue.
				if (matchCount % 3 != 0)
					return; // spam protection

				// Depends on the enum order: any state declared before Soon counts as available.
				var newAndAvalible = skins.Where(s => s.IsOnlyForRealMoney && s.State < ItemStoreState.Soon).ToList();

				uiManager.HideCurrentMenu.Execute();
				if (newAndAvalible.Count > 0)
					uiManager.Store.ShowSkinsAndSelect.Execute(newAndAvalible.RandomElement().Id);
				else
					uiManager.Store.ShowSkinsAndSelect.Execute(skins.RandomElement().Id);
			}
		}

		/// <summary>
		/// Builds a new list of SkinItem objects from the catalog entries whose ItemClass is
		/// exactly "SkinItem", reading the catalog at call time. It returns an empty list when none
		/// match.
		/// </summary>
		private List<Items.SkinItem> BuildSkinItems()
		{
			var skins = new List<Items.SkinItem>();
			foreach (var preview in Common.Resolve<CPlayFabManager>().Store.CatalogItems.Value.FindAll(ip => ip.ItemClass == "SkinItem"))
			{
				var skin = new Items.SkinItem();
				skin.Init(preview);
				skins.Add(skin);
			}
			return skins;
		}

		private bool IsAppVersionPlayable(CPlayFabManager playfab)
		{
			return true;
        }
    }
}
