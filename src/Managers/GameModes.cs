/*
 * Match modes; Single mode pays rewards by share of food eaten.
 */
namespace SyvaNix.SomethingIO.Managers
{
    public enum GameModes
    {
        Classic,
        Single
    }
}
