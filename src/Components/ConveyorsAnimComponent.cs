/*
 * Scrolls the main texture offset of the renderer's shared material leftward by _speed units per
 * second, so every renderer using that material scrolls together.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class ConveyorsAnimComponent : MonoBehaviour {
    [SerializeField]
    private float _speed;

    private Material _material;

    private void Start() {
      _material = GetComponent<Renderer>().sharedMaterial;
    }

    private void Update() {
      _material.mainTextureOffset = Vector2.left * _speed * Time.deltaTime +
                                    _material.mainTextureOffset;
    }
  }
}
