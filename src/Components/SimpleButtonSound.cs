/*
 * Plays a UI sound when the Button or Toggle on this object is pressed. OnEnable picks the Button
 * if present, else the Toggle, and subscribes to pointer click or pointer down as the flag says;
 * each event, if the control is interactable, resolves CAudio and executes the command matching
 * _type. OnDisable disposes the subscription.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.Components
{
	public class SimpleButtonSound : MonoBehaviour
	{
		[SerializeField] SimpeSoundButtonTypes _type;
		[SerializeField] bool _transferCallbackToOnPointerClick;
		Button _button;
		Toggle _toggle;
		
		IDisposable _click;
		
		void OnEnable()
		{
			_button = GetComponent<Button>();
			if (_button == null)
			{
				// The object needs a Button or a Toggle; the Toggle branch below runs whenever no
				// Button is found.
				_toggle = GetComponent<Toggle>();
			}
			Action clickCallback = () =>
			{
				// CAudio is resolved on each press rather than at enable.
				var audio = App.Common.Resolve<CAudio>();
				switch (_type)
				{
					case SimpeSoundButtonTypes.Click:
						audio.OnRegularButtonPressed.Execute();
						break;
					case SimpeSoundButtonTypes.Reward:
						audio.OnGetGoodie.Execute();
						break;
					case SimpeSoundButtonTypes.Close:
						audio.OnWindowClose.Execute();
						break;
					case SimpeSoundButtonTypes.Switch:
						audio.OnTabChange.Execute();
						break;
					default:
						// An unlisted type throws only when pressed, not at enable.
						throw new ArgumentOutOfRangeException();
				}
			};

			if (_button != null)
			{ 
				// Pointer click fires after press and release on the control; pointer down fires
				// at once on press.
				_click = _transferCallbackToOnPointerClick
					? _button.OnPointerClickAsObservable().Subscribe(_ =>
					{
						if(_button.interactable)
							clickCallback();
					})
					: _button.OnPointerDownAsObservable().Subscribe(_ =>
					{
						if (_button.interactable)
							clickCallback();
					});
			}
			else
			{
				_click = _transferCallbackToOnPointerClick
					? _toggle.OnPointerClickAsObservable().Subscribe(_ =>
					{
						if (_toggle.interactable)
							clickCallback();
					})
					: _toggle.OnPointerDownAsObservable().Subscribe(_ =>
					{
						if (_toggle.interactable)
							clickCallback();
					});
			}
		}

		void OnDisable()
		{
			_click?.Dispose();
		}
	}
}
