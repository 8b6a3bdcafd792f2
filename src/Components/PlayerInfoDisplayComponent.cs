using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using Lean.Pool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace SyvaNix.SomethingIO.Components
{
	/// <summary> UI representation of player info. Should be attached to Info canvas. </summary>
	public class PlayerInfoDisplayComponent : MonoBehaviour
	{
		[SerializeField]
		Canvas _playerInfoCanvas;

		[SerializeField] Text _playerNameText;
		[SerializeField] float _nameTextYIndent;
		[SerializeField] float _infoIndentFactor;

		[SerializeField] Text _levelText;

		[SerializeField] Image _progressBackImage;
		[SerializeField] Image _progressFillImage;

		[SerializeField] Image _crestImage;

		[SerializeField] GameObject _popupTextPrefab;

		[SerializeField] RectTransform _infoPanelRectTrans;
		[SerializeField] RectTransform _progressFrameRectTrans;

		[SerializeField] Transform _popupTextsHolder;

		CConfig _config;
		CPlayerManager _playerManager;
		Vector3 _baseCanvasScale;
		Vector3 _targetCanvasScale;

		int _pointsForNextLvl;
		int _pointsDelta;
		int _pointsStarted;
		int _lastPoints;

		Transform _skinTransform;
		int _level;
		bool _isSelf;

		readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

		/// <summary> Init behaviour. </summary>
		void OnEnable()
		{
			// Cache info.
			_baseCanvasScale = _playerInfoCanvas.transform.localScale;
			// Config and manager are resolved here, so SetLevel and OnSetSkin must not run before
			// the object is enabled.
			_config = App.Common.Resolve<CConfig>();
			_playerManager = App.Common.Resolve<CPlayerManager>();

			Observable
				.EveryUpdate()
				.Subscribe(a =>
				{
					OnUpdate();
				})
				.AddTo(_lifetimeDisposables);

			// Reset so the first pop-up after enabling shows the full points value as the
			// difference.
			_lastPoints = 0;


		}

		/// <summary> Deinit behaviour. </summary>
		void OnDisable()
		{
			_lifetimeDisposables.Clear();
		}

		/// <summary> Setup info display as self-player. </summary>
		public void InitAsSelf()
		{
			_isSelf = true;
			// Enable progress.
			_progressBackImage.enabled = true;
			_progressFillImage.enabled = true;
		}

		/// <summary> Setup info display as a bot. </summary>
		public void InitAsOther()
		{
			_isSelf = false;
			// Disable progress.
			_progressBackImage.enabled = false;
			_progressFillImage.enabled = false;
		}

		void SetPointsForFirstLvlUp()
		{
			_pointsStarted = 0;
			// Uses the stored _level as index, so SetLevel should come first; with level 0 the bar
			// runs from 0 to Levels[0].Points.
			_pointsForNextLvl = _config.Core.PlayersConfig.Levels[_level].Points;
			_pointsDelta = _pointsForNextLvl;
		}

		/// <summary> Set text of player's level up. </summary>
		public void SetLevel(int level, float newSize)
		{
			_level = level;
			_levelText.text = (level + 1).ToString();
			// The last entry of Levels is the max level; below it the bar spans from this level's
			// points to the next, e.g. 100 to 250 gives a span of 150.
			if (level < (_config.Core.PlayersConfig.Levels.Length - 1))
			{
				// Max level not achieved.
				SetPointsToNextLevel(
					_config.Core.PlayersConfig.Levels[level].Points,
					_config.Core.PlayersConfig.Levels[level + 1].Points);
				// Redraws with the last pop-up total, since SetPointsToNextLevel zeroed the fill.
				ShowProgress(_lastPoints);
			}
			else
			{
				// Max level achieved.
				SetPointsToNextLevel(0, 0, true);

				// Send analytics.
				App.Common.Resolve<CPlayFabManager>().Statistics.UpdateStatValue(StatisticNameEnum.Total_ReachMaxLevel, 1);
			}
			SetSize(newSize);
		}

		/// <summary> Update size info when new skin arrived. </summary>
		public void OnSetSkin(SkinComponent skin)
		{
			// Cache skin.
			_skinTransform = skin.transform;

			// Set points for new skin.
			SetPointsForFirstLvlUp();
		}

		/// <summary> Called when player is born after respawn. </summary>
		public void SetAlive()
		{
			_playerInfoCanvas.gameObject.SetActive(true);
		}

		/// <summary> Called when player is killed. </summary>
		public void SetDead()
		{
			// GetComponentsInChildren also returns the holder itself, which must not be despawned.
			foreach (var popupText in _popupTextsHolder.GetComponentsInChildren<Transform>())
			{
				if (popupText != _popupTextsHolder)
					LeanPool.Despawn(popupText.gameObject, 0f);
			}

			_playerInfoCanvas.gameObject.SetActive(false);
		}

		/// <summary> Setup the number of points to next level. </summary>
		void SetPointsToNextLevel(int currentLvlPoints, int nextLvlPoints, bool maxLvl = false)
		{
			// At max level the bar is hidden, and ShowProgress then returns early, so the zero
			// span is never divided by.
			if (maxLvl)
			{
				_progressBackImage.enabled = false;
				_progressFillImage.enabled = false;
				return;
			}

			_pointsForNextLvl = nextLvlPoints;
			_pointsStarted = currentLvlPoints;
			_pointsDelta = _pointsForNextLvl - currentLvlPoints;

			// Fill is in 0..1; ShowProgress refills it from the points.
			_progressFillImage.fillAmount = 0;
		}

		/// <summary> Show progress ammoung. </summary>
		public void ShowProgress(int points)
		{
			if (!_isSelf)
				return;
			// Disabled bar covers both bots and max level.
			if (!_progressFillImage.enabled)
				return;
			var delta = points - _pointsStarted;
			if (delta < 0)
				delta = 0;
			// Example: points 175, started 100, span 150 gives 50 percent, so fill 0.5; points
			// above the next level push fill past 1.
			var percents = delta * 100f / _pointsDelta;
			_progressFillImage.fillAmount = percents / 100f;
		}

		/// <summary> Create popup text. </summary>
		public void ShowPopupText(int points)
		{
			if (!_isSelf)
			{
				return;
			}

			// Zero totals and a hidden canvas (dead player) make no pop-up, and _lastPoints stays
			// as it was.
			if (points == 0 || !_playerInfoCanvas.gameObject.activeInHierarchy)
				return;

			// Difference against the last shown total; a drop gives a negative number.
			var diff = points - _lastPoints;

			LeanPool
				.Spawn(_popupTextPrefab, Vector3.zero, Quaternion.identity, _popupTextsHolder)
				.GetComponent<UIPopupText>()
				.ShowPointsDiff(diff);

			_lastPoints = points;
		}

		/// <summary> Show player name of bot. </summary>
		public void SetName(string playerName)
		{
			// Self-player gets no name label, so the panel is only resized for bots.
			if (!_isSelf)
			{
				_playerNameText.enabled = true;
				_playerNameText.text = playerName;
				SetSizeInfoElements();
			}
			
		}

		/// <summary> Set crest image. </summary>
		public void SetCrest(string crestId)
		{
			_crestImage.sprite = App.Common.Resolve<CMain>().ItemsData.Value.GetCrestSpriteById(crestId);
		}

		/// <summary> Set sizes of info panel elements. </summary>
		void SetSizeInfoElements()
		{
			// Name preferred size.
			float namePrefereredSize = _playerNameText.preferredWidth;

			// Size of space between borders and crest.
			var crestRight = _crestImage.transform.GetComponent<RectTransform>().anchoredPosition.x * 2f + _crestImage.transform.GetComponent<RectTransform>().sizeDelta.x;
			// The extra 10 is fixed padding after the level text.
			var levelRight = _levelText.transform.GetComponent<RectTransform>().anchoredPosition.x * 2f + _levelText.transform.GetComponent<RectTransform>().sizeDelta.x + 10f;

			// Update size of display panel.
			_infoPanelRectTrans.sizeDelta = new Vector2(namePrefereredSize + crestRight + levelRight, _infoPanelRectTrans.sizeDelta.y);
			// The progress frame leaves out the crest part of the width.
			_progressFrameRectTrans.sizeDelta = new Vector2(namePrefereredSize + levelRight, _progressFrameRectTrans.sizeDelta.y);

		}

		/// <summary> Set scale of canvas for new size </summary>
		void SetSize(float size, bool tweening = true)
		{
			// Scale follows the self-player's level, not this player's, so every panel grows with
			// the local camera distance; both parameters are unused.
			_targetCanvasScale = _baseCanvasScale * _config.Core.PlayersConfig.Levels[_playerManager.SelfPlayer.Value.Level.Value].CameraDistanceCoeff;
		}

		/// <summary> Update canvas rotation, scale and position. </summary>
		void OnUpdate()
		{
			// Use Level rather than SizeCoeff, since Y size can change after skin change.
			PlayerLevelData levelData = _config.Core.PlayersConfig.Levels[_level];

			// Rotate.
			_playerInfoCanvas.transform.rotation = Quaternion.Euler(levelData.CameraAngle, 0f, 0f);

			// Scale.
			_playerInfoCanvas.transform.localScale = Vector3.Lerp(_playerInfoCanvas.transform.localScale, _targetCanvasScale, _config.View.PlayerInfoCanvasLerpSpeed * Time.deltaTime);

			// Before the first skin is set the canvas only rotates and scales.
			if (_skinTransform != null)
				// Move.
				_playerInfoCanvas.transform.localPosition = new Vector3(_playerInfoCanvas.transform.localPosition.x, _skinTransform.localScale.y + _nameTextYIndent + (_skinTransform.localScale.y * _infoIndentFactor), _playerInfoCanvas.transform.localPosition.z);
		}
	}
}
