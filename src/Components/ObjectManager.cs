/*
 * Sets up the shared CObjectManager when enabled: it awaits the config, passes it with the
 * serialized prefabs to Init, and only then registers the contract with App.Common.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
	public class ObjectManager : MonoBehaviour
	{
		[SerializeField] PrefabsSet _prefabs;

		CObjectManager _contract;
		
		private async void OnEnable()
		{
			_contract = this.Get<CObjectManager>();
			var config = await App.Common.ResolveAsync<CConfig>();
			_contract.Init(_prefabs, config);
			
			App.Common.Register(_contract);

		}
	}
}
