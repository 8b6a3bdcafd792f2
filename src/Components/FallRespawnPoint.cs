/*
 * Empty component with no members; it serves only as a type that can be found on objects.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class FallRespawnPoint : MonoBehaviour {
  }
}
