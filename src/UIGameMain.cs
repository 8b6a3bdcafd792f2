/*
 * Drives the in-match HUD. OnEnable resolves the main manager, config and user data, and holds
 * lifetime subscriptions until OnDisable. Each time the screen is shown, OnShowBegin subscribes to
 * the match state and remaining ticks to switch between the prepare panel, top panel and countdown
 * texts; OnHideEnd drops those subscriptions. At the start countdown it creates one marker per
 * opponent and one icon per active status effect on the local player. Both are released again when
 * the match ends or the effect clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using Common;
using DG.Tweening;
using I2.Loc;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using TimeSpan = System.TimeSpan;

namespace SyvaNix.SomethingIO
{
	public class UIGameMain : UIBase
	{
		[SerializeField] Image _backImageForRespawn;
		[SerializeField] GameObject _topPanel;
		[SerializeField] GameObject _preparePanel;
		[SerializeField] Button   _settingsButton;
		[SerializeField] Text     _pointsText;
		[SerializeField] Text     _timeText;
		[SerializeField] UIRespawn      _uiRespawn;
		[SerializeField] Transform _debuffPanel;
		[SerializeField] GameObject _debuffPrefab;
		[SerializeField] Image _apocalypseImage;
		[FormerlySerializedAs("_countdownText")]
		[SerializeField] Text _startCountdownText;
		[SerializeField] Text _endCountdownText;
		[SerializeField] Animation _fingerAnim;

		[SerializeField] UIBotInfo _botInfoPrefab;

		CMain         _mainManager;
		CMatchManager _match;
		CConfig       _config;
		CUserDataManager _userData;

		/// <summary>
		/// Null means no markers exist; BindingBotInfos fills it once and OnMatchEnded destroys the
		/// markers and resets it to null.
		/// </summary>
		List<UIBotInfo> _botInfos;

		/// <summary>
		/// Lifetime subscriptions are cleared in OnDisable, per-show subscriptions in OnHideEnd,
		/// and the status-effect set each time it is rebuilt.
		/// </summary>
		readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
		readonly CompositeDisposable _showtimeDisposables = new CompositeDisposable();
		readonly CompositeDisposable _debuffDisposables = new CompositeDisposable();

		/// <summary>
		/// Resolves the services one after another; OnShowBegin reads _userData and _config, so it
		/// depends on these awaits having completed. Resetting the flag lets Update show the
		/// interstitial again after each enable.
		/// </summary>
		async void OnEnable()
		{
			isShowGamePlaque = false;
Debug.Log("zys8------------------------:001");
            _mainManager = await App.Common.ResolveAsync<CMain>();
Debug.Log("zys8------------------------:002");
Debug.Log("zys8------------------------:003");
            _mainManager.GameScenarios.MatchEnded.Subscribe(OnMatchEnded).AddTo(_lifetimeDisposables);
Debug.Log("zys8------------------------:006");
            _config = await App.Common.ResolveAsync<CConfig>();
Debug.Log("zys8------------------------:007");
            _settingsButton.OnClickAsObservable().Subscribe(_ =>
            {
	            Debug.Log("zys8------------------------:008");
	            OnSettingsButtonClick();
	            Debug.Log("zys8------------------------:009");
            }).AddTo(_lifetimeDisposables);
Debug.Log("zys8------------------------:010");
            _userData = await App.Common.ResolveAsync<CUserDataManager>();
Debug.Log("zys8------------------------:011");
            AdsManager.Instance.playBannerAds(AdsManager.BANNER_TYPE_INDEX.BANNER_INDEX0);
		}

		protected override async Task OnShowBegin()
		{
Debug.Log("zys8------------------------:012");
			_apocalypseImage.gameObject.SetActive(false);
			_uiRespawn.ToggleVisibilityRespawnBlock(true);
Debug.Log("zys8------------------------:013");
                    
			UIManager.ToggleBackgroundVisibility.Execute(false);
Debug.Log("zys8------------------------:014");

			var player = App.Common.Resolve<CPlayerManager>().SelfPlayer.Value;
Debug.Log("zys8------------------------:015");

			// The match manager is resolved on the first show only and reused after that.
			if (_match == null)
			{
Debug.Log("zys8------------------------:016");
				_match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
Debug.Log("zys8------------------------:017");
Debug.Log("zys8------------------------:018");
			}
Debug.Log("zys8------------------------:019");

			// Classic mode shows the points value. Single mode shows the share of all food eaten,
			// e.g. 30 of 200 gives 30 / 200 * 100 = "15.0%".
			if (_userData.SelectedMode.Value == GameModes.Classic)
			{
Debug.Log("zys8------------------------:020");
				player.Points.SubscribeToText(_pointsText).AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:021");
			}
			else if(_userData.SelectedMode.Value == GameModes.Single)
			{
Debug.Log("zys8------------------------:022");
				player.FoodEaten.Subscribe(val =>
				{
					Debug.Log("zys8------------------------:023");
					_pointsText.text = $"{val / (float) _match.AllFoods.Count * 100:F1}%";
					Debug.Log("zys8------------------------:024");
				}).AddTo(_showtimeDisposables);
			}
Debug.Log("zys8------------------------:025");
                    

			// A show during the start countdown binds again; the bot markers are built once and the
			// status-effect subscriptions replace the previous set.
			_match.State.Where(s => s == MatchState.StartCountdown).Subscribe(a => {
				BindingBotInfos(player);
				PlayerDebuffsSubscribe(player);
			}).AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:026");
                    
			_match.State.Where(state => state == MatchState.StartCountdown).Subscribe(a => {
				_backImageForRespawn.enabled = true;
				_endCountdownText.gameObject.SetActive(false);
				_preparePanel.SetActive(true);
				_fingerAnim.Play();

				if (_topPanel.activeInHierarchy)
					_topPanel.SetActive(false);

				if (_uiRespawn.gameObject.activeInHierarchy) {
					_uiRespawn.gameObject.SetActive(false);
				}
				
			}).AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:027");

			_match.State.Where(state => state == MatchState.Game).Subscribe(a => {
				Debug.Log("zys8------------------------:027+001");
				// The respawn backdrop stays on only while the respawn UI is active.
				_backImageForRespawn.enabled = _uiRespawn.gameObject.activeSelf;
				_preparePanel.SetActive(false);
				_topPanel.SetActive(true);
				SetMatchTime();
				Debug.Log("zys8------------------------:027+002");
			}).AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:028");


			_match.State.Where(state => state == MatchState.EndCountdown).Subscribe(a => {
				_endCountdownText.gameObject.SetActive(true);
				SetCountdownText(timeIsOver: false);
			}).AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:029");
                    
			// A local counter starts at the configured prepare time and drops by one on each tick
			// seen during the start countdown. With a prepare time of 3, the text reads 3, then 2,
			// then 1.
			var startCountdownLeft = _config.Core.PrepareTime;
			_startCountdownText.text = startCountdownLeft.ToString();
Debug.Log("zys8------------------------:030");
			_match.RemainingTicks
				.Where(_ => _match.State.Value == MatchState.StartCountdown)
				.Subscribe(_ => {
					startCountdownLeft--;
					_startCountdownText.text = startCountdownLeft.ToString();
				})
				.AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:031");
			
			// The comparison relies on the enum order, so the timer keeps updating in every state
			// from Game onward, including the end countdown.
			_match.RemainingTicks
				.Where(_ => _match.State.Value >= MatchState.Game)
				.Subscribe(_ => {
					Debug.Log("zys8------------------------:031+001");
					SetMatchTime();
					Debug.Log("zys8------------------------:031+002");
				})
				.AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:032");

			_match.RemainingTicks
				.Where(_ => _match.State.Value == MatchState.EndCountdown)
				.Subscribe(tick => {
					if (tick == 0) {
						SetCountdownText(timeIsOver: true);
					}
					else {
						_endCountdownText.text = tick.ToString();
					}
				})
				.AddTo(_showtimeDisposables);
Debug.Log("zys8------------------------:033");
		}

		/// <summary>
		/// The live countdown uses large top-aligned text, starting from the configured end
		/// countdown time. The final message uses smaller bottom-aligned text with a translation
		/// looked up by key.
		/// </summary>
		void SetCountdownText(bool timeIsOver)
		{
			if (timeIsOver) {
				_endCountdownText.alignment = TextAnchor.LowerCenter;
				_endCountdownText.fontSize = 100;
				_endCountdownText.text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_TIME_IS_OVER");
			}
			else {
				_endCountdownText.alignment = TextAnchor.UpperCenter;
				_endCountdownText.fontSize = 200;
				_endCountdownText.text = _config.Core.EndCountdownTime.ToString();
			}
		}
		
		/// <summary>
		/// Treats the tick count as seconds and prints minutes and seconds, each padded to two
		/// digits; 125 ticks becomes "02 : 05".
		/// </summary>
		void SetMatchTime()
		{
Debug.Log("zys8------------------------:034");
			var t = _match.RemainingTicks.Value;
			_timeText.text = $"{t / 60:D2} : {t % 60:D2}";
Debug.Log("zys8------------------------:035");
		}


		/// <summary>
		/// Dropping the per-show subscriptions here keeps the next OnShowBegin from adding a second
		/// set.
		/// </summary>
		protected override Task OnHideEnd()
		{
			_showtimeDisposables.Clear();

			return Task.CompletedTask;
		}

		void OnDisable()
		{
			AdsManager.Instance.shutDownBannerAds(AdsManager.BANNER_TYPE_INDEX.BANNER_INDEX0);
			_lifetimeDisposables.Clear();
			_debuffDisposables.Clear();
		}
		public bool isShowGamePlaque;
		/// <summary>
		/// Shows the interstitial at most once per enable, the first frame the ads manager's
		/// counter exceeds 30.
		/// </summary>
		protected void Update()
		{
			if (isShowGamePlaque == false && AdsManager.Instance.plaque_2mtime > 30 )
			{
				isShowGamePlaque = true;
				AdsManager.Instance.playPlaqueAds(gameObject, "", AdsManager.PLAQUE_TYPE_INDEX.PLAQUE_INDEX1);
			}
		}

		void OnMatchEnded(bool showResults)
		{
			Debug.Log("zys8------------------------:004");
			OnMatchEnded();
			Debug.Log("zys8------------------------:005");
		}

		/// <summary>
		/// Hides the respawn block before leaving for the settings menu.
		/// </summary>
		void OnSettingsButtonClick()
		{
			_uiRespawn.ToggleVisibilityRespawnBlock(false);
			
			UIManager.HideCurrentMenu.Execute();
			UIManager.ShowSettings.Execute(true);
		}

		/// <summary>
		/// Activates the respawn UI, starts its countdown from the configured respawn time and
		/// passes in who made the kill.
		/// </summary>
		public void ShowRespawn(PlayerInfoComponent killer)
		{
			_uiRespawn.gameObject.SetActive(true);
			_uiRespawn.StartCountdown(_config.Core.RespawnTime);
			_uiRespawn.SetKiller(killer);
		}

		/// <summary>
		/// Fades in over 0.5 s while scaling from a tenth of full size to full size over 0.6 s with
		/// the configured curve. After five seconds it fades out and deactivates the image.
		/// </summary>
		public async void ShowApocalypse()
		{
			_apocalypseImage.gameObject.SetActive(true);
			_apocalypseImage.DOFade(1f, 0.5f);
			_apocalypseImage.transform.localScale = Vector3.one * 0.1f;
			_apocalypseImage.transform.DOScale(Vector3.one, 0.6f).SetEase(_config.View.ApocalypseWritingEasingCurve);
			await TimeSpan.FromSeconds(5).GetAwaiter();
			_apocalypseImage.DOFade(0f, 0.5f).OnComplete(() => _apocalypseImage.gameObject.SetActive(false));
		}

		List<UIDebuff> _debuffs = new List<UIDebuff>();
		/// <summary>
		/// Runs only while no markers exist, so later start-countdown signals reuse them. The
		/// vertical offset is the top panel's height plus the absolute value of its y position; a
		/// height of 120 and a y position of -20 give 140. A copy of the player list is taken, and
		/// the local player is skipped so only opponents get a marker.
		/// </summary>
		void BindingBotInfos(PlayerInfoComponent player)
		{
			if (_botInfos is object)
				return;

			var rt = _topPanel.transform as RectTransform;
			float topOffset = rt.sizeDelta.y + Mathf.Abs(rt.anchoredPosition.y);

			_botInfos = new List<UIBotInfo>();
			foreach (var bot in _match.AllPlayers.ToList())
			{
				if (bot == player) continue; 

				var ui = Instantiate(_botInfoPrefab, Vector3.zero, Quaternion.identity);

				ui.transform.SetParent(UIManager.BotInfosHolder.Value);
				ui.transform.localPosition = Vector3.zero;
				ui.transform.localRotation = Quaternion.identity;
				ui.transform.localScale = Vector3.one;

				ui.BindingInfo(bot, player.transform, topOffset);
				_botInfos.Add(ui);
			}
		}

		/// <summary>
		/// Closes the respawn UI, destroys every opponent marker and clears the list so the next
		/// match builds new ones.
		/// </summary>
		void OnMatchEnded()
		{
			_uiRespawn.ForceCloseRespawn();

			if (_botInfos is null) return;

			foreach (var b in _botInfos)
				Destroy(b.gameObject);

			_botInfos = null;
		}

		/// <summary>
		/// Clears the previous subscriptions first, so each status flag has exactly one handler.
		/// Each flag maps to its own icon type.
		/// </summary>
		void PlayerDebuffsSubscribe(PlayerInfoComponent player)
		{
			_debuffDisposables.Clear();
			player.IsPoisoned.Subscribe(val => { Debuff(val, DebuffEnum.Poison); })
				.AddTo(_debuffDisposables);
			player.IsSpeedBoosted.Subscribe(val => { Debuff(val, DebuffEnum.Energy); })
				.AddTo(_debuffDisposables);
			player.IsOnFire.Subscribe(val => { Debuff(val, DebuffEnum.Fire); })
				.AddTo(_debuffDisposables);
			player.IsSlowedByFog.Subscribe(val => { Debuff(val, DebuffEnum.Snow); })
				.AddTo(_debuffDisposables);
		}

		/// <summary>
		/// Keeps at most one icon per type. A true value spawns a pooled icon only if none exists,
		/// and a repeated true does nothing. A false value stops the icon's effects and returns it
		/// to the pool only if one exists.
		/// </summary>
		void Debuff(bool val, DebuffEnum debuffType)
		{
			UIDebuff ui = _debuffs.Find(d => d.DebuffType == debuffType);

			if (ui == null && val)
			{
				ui = LeanPool.Spawn(_debuffPrefab, Vector3.zero, Quaternion.identity, _debuffPanel)
					.GetComponent<UIDebuff>();

				ui.BindingDebuff(debuffType);
				_debuffs.Add(ui);
			}
			else if (!val && ui)
			{
				ui.StopEffects();
				_debuffs.Remove(ui);
				LeanPool.Despawn(ui.gameObject);
			}
		}
	}
}
