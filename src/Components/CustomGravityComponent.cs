using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    /// <summary>
    /// Pulls the body down while enabled; switched on when a player starts falling and off when
    /// the fall ends or the player respawns.
    /// </summary>
    public class CustomGravityComponent : MonoBehaviour
    {
        [SerializeField] private float _gravity = 9.81f;

        private Rigidbody _rigidbody;

        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void Update()
        {
            _rigidbody.velocity += Vector3.down * _gravity * Time.deltaTime;
        }
    }
}
