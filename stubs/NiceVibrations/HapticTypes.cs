// Stand-in for Nice Vibrations' haptic kinds (MoreMountains.NiceVibrations.HapticTypes).
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure
    }
}
