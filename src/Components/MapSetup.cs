/*
 * Publishes the scene's map data while this object is enabled: OnEnable fills the CGameMap
 * contract from the serialized setup and registers it with App.IngameVisibleOnly, and OnDisable
 * disposes that registration.
 */
using System;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class MapSetup : MonoBehaviour
    {
        CGameMap _contract;
        IDisposable _contractRegistration;

        [SerializeField] MapSetupData _mapSetupData;

		void OnEnable()
        {
            _contract = this.Get<CGameMap>();
            // Init comes before Register so the contract already holds the map data when it
            // becomes registered.
            _contract.Init(_mapSetupData);
            _contractRegistration = App.IngameVisibleOnly.Register(_contract);
        }

		void OnDisable()
        {
            _contractRegistration.Dispose();
        }
	}
}
