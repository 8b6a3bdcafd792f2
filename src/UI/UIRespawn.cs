/*
 * Runs a respawn screen that counts down the time left, shows the killer's name, crest and a
 * pooled skin model, and loops a two-part "ha" bubble animation. StartCountdown sets up three
 * subscriptions: the bubble coroutine, a one-second tick, and a timer that hides the panel once
 * the full time has passed. DisposeShowTimeObjects tears these down before a restart or a forced
 * close. SetKiller spawns the skin lazily, ToggleVisibilityRespawnBlock controls whether it shows,
 * and disabling the panel returns it to the pool and closes the native ad that enabling opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
	public class UIRespawn : MonoBehaviour
	{
		[SerializeField]
		private Image _backImage;

		[SerializeField]
		private Text _timeLeft;

		[SerializeField]
		private Text _killerNameText;

		[SerializeField]
		private Image _killerCrestImage;

		[SerializeField]
		private Image _killerEmotionImage;

		[SerializeField]
		private GameObject _killerInfoBlock;

		[SerializeField]
		private GameObject _hahaBubble;

		[SerializeField]
		private GameObject _emotionButtonsBlock;

		[SerializeField]
		private List<UIEmotionElement> _emotionElements;

		[SerializeField]
		private GameObject _defaultSkinPrefab;

		[SerializeField]
		private Vector3 _skinPosition;

		[SerializeField]
		private Image _ha1Image;

		[SerializeField]
		private Image _ha2Image;


		[SerializeField]
		private float _hahaInterval = 0.3f;

		[SerializeField]
		private float _delayForRepeatHaha = 0.2f;

		private IDisposable _haha;

		private IDisposable _respAwaiter;

		private ReactiveProperty<int> _respTimeLeft;

		private GameObject _skinGo;

		private CompositeDisposable _waitingDisposables;

		/// <summary>
		/// Holds the inverse of the last visibility flag, so a skin spawned later by SetKiller
		/// starts hidden if the block was hidden earlier.
		/// </summary>
		private bool _uiSettingsIsOn;

		private void OnEnable()
		{
			// SetKiller may hide these two when the killer is the local player, so each showing
			// turns them back on.
			_killerInfoBlock.SetActive(true);
			_hahaBubble.SetActive(true);
			_backImage.enabled = true;
			Managers.AdsManager.Instance.playNativeAds(gameObject, "", Managers.AdsManager.NATIVE_TYPE_INDEX.NATIVE_INDEX2);
		}

		public void OnDisable()
		{
			Managers.AdsManager.Instance.closeNative();
			_backImage.enabled = false;
			DespawnSkinGo();
		}

		public void ForceCloseRespawn()
		{
			DisposeShowTimeObjects();
			DespawnSkinGo();
			gameObject.SetActive(false);
		}

		public void StartCountdown(int respawnTime)
		{
			DisposeShowTimeObjects();
			_respTimeLeft = new ReactiveProperty<int>(respawnTime);
			_timeLeft.text = _respTimeLeft.ToString();
			_haha = Observable.FromCoroutine(HahaBubble).Subscribe();
			_waitingDisposables = new CompositeDisposable();
			Observable.Interval(TimeSpan.FromSeconds(1.0)).Subscribe(delegate
			{
				// The label is not updated at zero, so it keeps showing 1 until the timer hides
				// the panel. For example, with respawnTime 3, ticks produce 2, 1 and then 0.
				_respTimeLeft.Value--;
				if (_respTimeLeft.Value != 0)
				{
					_timeLeft.text = _respTimeLeft.ToString();
				}
			}).AddTo(_waitingDisposables);
			_respAwaiter = Observable.Timer(TimeSpan.FromSeconds(respawnTime)).Subscribe(delegate
			{
				// The awaiter stops the bubble and the ticks itself, because the panel is only
				// deactivated here and OnDisable does not dispose them.
				_haha.Dispose();
				_waitingDisposables.Dispose();
				gameObject.SetActive(false);
			});
		}

		private void DespawnSkinGo()
		{
			if (_skinGo != null)
			{
				LeanPool.Despawn(_skinGo);
				_skinGo = null;
			}
		}

		public void ToggleVisibilityRespawnBlock(bool val)
		{
			_uiSettingsIsOn = !val;
			if (_skinGo != null)
			{
				_skinGo.SetActive(val);
			}
		}

		public void SetKiller(Components.PlayerInfoComponent killer)
		{
			if (killer == App.Common.Resolve<Managers.CPlayerManager>().SelfPlayer.Value)
			{
				_killerInfoBlock.SetActive(false);
				_hahaBubble.SetActive(false);
				return;
			}
			if (_skinGo == null)
			{
				_skinGo = LeanPool.Spawn(_defaultSkinPrefab, _skinPosition, Quaternion.identity);
			}
			int skinLevelIndex = App.Rules.SkinLevelIndexByPlayerLevel(killer.Level.Value);
			// The level index is passed on with one added to it.
			_skinGo.GetComponent<UIBurger>().SetSkin(killer.SkinType.Value, skinLevelIndex + 1, true, false);
			_killerNameText.text = killer.Name.Value;
			_killerCrestImage.sprite = App.Common.Resolve<Managers.CMain>().ItemsData.Value.GetCrestSpriteById(killer.CrestId.Value);
			_skinGo.SetActive(!_uiSettingsIsOn);
		}

		private IEnumerator HahaBubble()
		{
			// Loops until _haha is disposed. With the defaults, each cycle lasts 0.3 + 0.6 + 0.2 =
			// 1.1 seconds: ha1 fades in, then ha2 fades in and holds, then both reset to
			// transparent and pause.
			while (true)
			{
				_ha1Image.DOFade(1f, _hahaInterval);
				yield return new WaitForSeconds(_hahaInterval);
				_ha2Image.DOFade(1f, _hahaInterval);
				yield return new WaitForSeconds(_hahaInterval * 2f);
				_ha1Image.color = new Color(1f, 1f, 1f, 0f);
				_ha2Image.color = new Color(1f, 1f, 1f, 0f);
				yield return new WaitForSeconds(_delayForRepeatHaha);
			}
		}

		private void DisposeShowTimeObjects()
		{
			// Null-conditional calls cover the first countdown, when nothing has been created yet.
			_haha?.Dispose();
			_respAwaiter?.Dispose();
			_waitingDisposables?.Dispose();
		}
	}
}
