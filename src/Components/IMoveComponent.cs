using UniRx;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// What drives a player's body: the joystick for the own player, the AI for bots. The view
    /// system sets the speeds from the level config and blocks input while under the floor.
    /// </summary>
    public interface IMoveComponent
    {
        BoolReactiveProperty IsMoving { get; }
        void SetMoveSpeed(float val);
        void SetSpeedMultiplier(float val);
        void SetRotationSpeed(float val);
        void BlockInput(bool val);
    }
}
