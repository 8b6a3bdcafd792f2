/*
 * Static helpers that play haptic feedback through Nice Vibrations. Both skip playback when the
 * user's vibration setting is 0. VibrateEvent maps game events to haptic types, and Vibrate plays
 * a given type directly.
 */
using UnityEngine;
using UniRx;
using MoreMountains.NiceVibrations;

namespace SyvaNix.SomethingIO.Managers
{
    public class VibrationManager : MonoBehaviour
    {
        public static void VibrateEvent(VibrationEvents e)
        {
            // The setting is resolved on every call, so a change takes effect on the next
            // vibration.
            if (App.Common.Resolve<CUserDataManager>().VibrationSetting.Value == 0)
                return;

            // Death uses Unity's plain device vibration instead of a haptic pattern. Events not
            // listed in the switch do nothing.
            switch (e)
            {
                case VibrationEvents.Tick:
                    MMVibrationManager.Haptic(HapticTypes.Warning);
                    break;
                case VibrationEvents.EatFood:
                    MMVibrationManager.Haptic(HapticTypes.Selection);
                    break;
                case VibrationEvents.EatPlayer:
                    MMVibrationManager.Haptic(HapticTypes.Warning);
                    break;
                case VibrationEvents.Death:
                    Handheld.Vibrate();
                    break;
                case VibrationEvents.BoostTick:
                    MMVibrationManager.Haptic(HapticTypes.Success);
                    break;
                case VibrationEvents.Damage:
                    MMVibrationManager.Haptic(HapticTypes.Failure);
                    break;
            }
        }

        public static void Vibrate(HapticTypes type)
        {
            if (App.Common.Resolve<CUserDataManager>().VibrationSetting.Value == 0)
                return;

            MMVibrationManager.Haptic(type);
        }


    }
}
