using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  /// <summary>
  /// Exposes only a coverage radius, which other code reads.
  /// </summary>
  public class FogTrap : MonoBehaviour {
    public float CoverageRadius => _coverageRadius;

    [Header("Effect")]
    [SerializeField]
    private float _coverageRadius;

    private void OnEnable() {
    }
  }
}
