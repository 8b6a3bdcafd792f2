/*
 * Caches the object's own Collider and Rigidbody in Awake and holds an unserialized activation
 * time it never sets itself.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class AppocalypseFallingPiece : MonoBehaviour {
    [System.NonSerialized]
    public float ActivationTimestamp;

    [System.NonSerialized]
    public Collider Collider;

    [System.NonSerialized]
    public Rigidbody Rigidbody;

    private void Awake() {
      Collider = GetComponent<Collider>();
      Rigidbody = GetComponent<Rigidbody>();
    }
  }
}
