/*
 * Holds one skin stage's meshes, animators and its mouth and potential eat zone colliders, whose
 * trigger events SkinComponent subscribes to when this stage becomes current.
 */
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class SkinStage : MonoBehaviour {
    [SerializeField]
    private SkinnedMeshRenderer _skinMesh;

    [SerializeField]
    private SkinnedMeshRenderer _eyesMesh;

    [SerializeField]
    private SkinnedMeshRenderer _eyesSmileMesh;


    public Collider MouthCollider;

    public Collider PotentialEatZoneCollider;

    public SkinnedMeshRenderer SkinMesh => _skinMesh;
    public SkinnedMeshRenderer EyesMesh => _eyesMesh;
    public SkinnedMeshRenderer EyesSmileMesh => _eyesSmileMesh;

    public Animator MainAnimator;
    public Animator EyesAnimator;
    public Animator EyesSmileAnimator;
  }
}
