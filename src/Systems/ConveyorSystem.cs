/*
 * A scene component whose Start and Update methods have empty bodies, so it does no work.
 */
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class ConveyorSystem : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
