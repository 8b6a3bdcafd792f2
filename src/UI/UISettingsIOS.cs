/*
 * Binds the iOS settings panel to stored user data in the same way as the Android panel. It
 * resolves the user-data manager on the first enable, loads the stored values into the toggles,
 * then subscribes toggles and buttons into one disposable set. Music, sound, vibration and button
 * events go to the UISettingsMenu given by Init, and quality picks go straight into
 * QualitySetting. On iOS the restore button is shifted up while the panel is shown and shifted
 * back on disable, so the two steps must stay paired.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace SyvaNix.SomethingIO.UI
{
	public class UISettingsIOS: MonoBehaviour
	{
		/// <summary>
		/// Every subscription made on enable goes here; Clear disposes them all while keeping the
		/// set reusable.
		/// </summary>
		private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

		[SerializeField] private Sprite _defaultToggleSprite;
		[SerializeField] private Sprite _greenToggleSprite;

		[SerializeField] private Toggle _musicToggle;
		[SerializeField] private Toggle _soundToggle;
		[SerializeField] private Toggle _vibrationToggle;
		[SerializeField] private Button _faqButton;
		[SerializeField] private Button _privacyPolicyButton;
		[SerializeField] private Button _restorePurchasesButton;

		[SerializeField]
		private Toggle _lowQualityToggle,
						_mediumQualityToggle,
						_highQualityToggle;
		
		
		private UISettingsMenu _uiSettings;
		
		private CUserDataManager _userData;
		
		/// <summary>
		/// Subscribing after the isOn assignments still calls each handler once, because UniRx
		/// emits a toggle's current value on subscribe, so _uiSettings has to be set by Init before
		/// the panel is enabled.
		/// </summary>
		async void OnEnable()
		{
			if (_userData == null)
				_userData = await App.Common.ResolveAsync<CUserDataManager>();
		
			// A stored 1 means on; 0 or any other number leaves the toggle off.
			_musicToggle.isOn     = _userData.MusicSetting.Value == 1;
			_soundToggle.isOn     = _userData.SoundSetting.Value == 1;
			_vibrationToggle.isOn = _userData.VibrationSetting.Value == 1;
			LoadQualityToggle();
			
			_musicToggle.OnValueChangedAsObservable().Subscribe(OnMusicToggle).AddTo(_showTimeDisposables);
			_soundToggle.OnValueChangedAsObservable().Subscribe(OnSoundToggle).AddTo(_showTimeDisposables);
			_vibrationToggle.OnValueChangedAsObservable().Subscribe(OnVibrationToggle).AddTo(_showTimeDisposables);
			
			_faqButton.OnClickAsObservable().Subscribe(_ => _uiSettings.OnFaqButtonClick()).AddTo(_showTimeDisposables);
			_privacyPolicyButton.gameObject.SetActive(false);
			_privacyPolicyButton.OnClickAsObservable().Subscribe(_ => _uiSettings.OnPrivacyPolicyButtonClick())
			                    .AddTo(_showTimeDisposables);
			// Raises the restore button 20 world units into the space of the hidden privacy
			// button.
			_restorePurchasesButton.transform.position += new Vector3(0, 20, 0);
			_restorePurchasesButton.OnClickAsObservable().Subscribe(_ => _uiSettings.OnRestorePurchasesButton())
			                       .AddTo(_showTimeDisposables);
			
			_lowQualityToggle.OnValueChangedAsObservable().Subscribe(OnLowQualityToggle).AddTo(_showTimeDisposables);
			_mediumQualityToggle.OnValueChangedAsObservable().Subscribe(OnMediumQualityToggle).AddTo(_showTimeDisposables);
			_highQualityToggle.OnValueChangedAsObservable().Subscribe(OnHighQualityToggle).AddTo(_showTimeDisposables);
		}

		void OnDisable()
		{
			_showTimeDisposables.Clear();
			// Undoes the raise made on enable, so the next enable starts from the button's slot.
			_restorePurchasesButton.transform.position -= new Vector3(0, 20, 0);
		}

		public void Init(UISettingsMenu settings)
		{
			_uiSettings = settings;
		}
		
		private void OnMusicToggle(bool val)
		{
			_uiSettings.OnMusicToggle(val);
			ChangeSpriteOnToggle(_musicToggle.image, val);
		}

		private void OnSoundToggle(bool val)
		{
			_uiSettings.OnSoundToggle(val);
			ChangeSpriteOnToggle(_soundToggle.image, val);
		}
		
		private void OnVibrationToggle(bool val)
		{
			_uiSettings.OnVibrationToggle(val);
			ChangeSpriteOnToggle(_vibrationToggle.image, val);
		}

		private void OnLowQualityToggle(bool val)
		{
			// An off event never writes a level; it only swaps the sprite, so the setting always
			// keeps the last level turned on.
			if(val)
				_userData.QualitySetting.Value = 0;
			
			ChangeSpriteOnToggle(_lowQualityToggle.image, val);
		}
		
		private void OnMediumQualityToggle(bool val)
		{
			if(val) 
				_userData.QualitySetting.Value = 1;
			
			ChangeSpriteOnToggle(_mediumQualityToggle.image, val);
		}

		private void OnHighQualityToggle(bool val)
		{
			if(val)
				_userData.QualitySetting.Value = 2;
			
			ChangeSpriteOnToggle(_highQualityToggle.image, val);
		}

		private void LoadQualityToggle()
		{
			// Stored 0, 1 and 2 select low, medium and high; other values select no toggle.
			switch (_userData.QualitySetting.Value)
			{
				case 0:
					_lowQualityToggle.isOn = true;
					break;
				case 1:
					_mediumQualityToggle.isOn = true;
					break;
				case 2:
					_highQualityToggle.isOn = true;
					break;
			}
		}

		private void ChangeSpriteOnToggle(Image targetImage, bool val)
		{
			// Picks the green sprite when the toggle is on and the default sprite when it is off.
			targetImage.sprite = val ? _greenToggleSprite : _defaultToggleSprite;
		}
	}
}
