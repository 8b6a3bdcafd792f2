/*
 * Gameplay moments that a vibration can be tied to.
 */
namespace SyvaNix.SomethingIO.Managers
{
    public enum VibrationEvents
    {
        Tick,
        EatFood,
        EatPlayer,
        Death,
        BoostTick,
        Damage
    }
}
