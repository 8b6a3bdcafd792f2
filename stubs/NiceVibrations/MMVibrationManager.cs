// Stand-in for Nice Vibrations' manager (MoreMountains.NiceVibrations.MMVibrationManager): records each haptic asked for.
using System.Collections.Generic;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static readonly List<HapticTypes> Haptics = new List<HapticTypes>();

        public static void Haptic(HapticTypes type)
        {
            Haptics.Add(type);
        }
    }
}
