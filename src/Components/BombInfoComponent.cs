/*
 * Holds a bomb's reactive state (alive, triggered, timer, trigger radius) and its blast settings;
 * BombViewComponent reads the alive and triggered properties to drive the visuals.
 */
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class BombInfoComponent : MonoBehaviour {
    public BoolReactiveProperty IsAliveRx;
    public FloatReactiveProperty TriggerRadiusRx;
    public FloatReactiveProperty TimerRx;
    public BoolReactiveProperty IsTriggeredRx;

    public float BlastRadius;
    public float BlastForce;
    public float BlastPoints;
    public AnimationCurve DamageSpread;

    private readonly Color _blastGizmoColor =
        new Color(Color.red.r, Color.red.g, Color.red.b, 0.2f);

    private readonly Color _triggerGizmoColor =
        new Color(Color.yellow.r, Color.yellow.g, Color.yellow.b, 0.2f);
  }
}
