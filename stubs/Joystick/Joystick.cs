// Stand-in for the Joystick Pack's on-screen stick (Joystick): the host steers it with SetInput.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    private Vector2 _input;

    public float Horizontal => _input.x;

    public float Vertical => _input.y;

    /// <summary>Stand-in: sets the stick's direction, clamped to the unit circle.</summary>
    public void SetInput(Vector2 direction)
    {
        _input = direction.sqrMagnitude > 1f ? direction * (1f / direction.magnitude) : direction;
    }
}
