/*
 * Builds game objects from configured data: Init stores the prefab set and config, then
 * CreatePlayer and CreateBotPlayer each instantiate the same player prefab, differing only in the
 * name and in adding PlayerMoveComponent or BotAiComponent. GetSkin instantiates the skin prefab
 * of a given type and returns its SkinComponent.
 */
using System;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SyvaNix.SomethingIO.Components
{
    [Serializable]
	public class PrefabsSet
	{
		public GameObject PlayerPrefab;
	}

	public class CObjectManager : Contract<CObjectManager>
	{
		PrefabsSet _prefabs;
		CConfig _config;

		public GameObject CreatePlayer()
		{
			var go = Object.Instantiate(_prefabs.PlayerPrefab);
			go.name = "Player";
			go.AddComponent<PlayerMoveComponent>();
			
			return go;
		}

		public GameObject CreateBotPlayer()
		{
			var go = Object.Instantiate(_prefabs.PlayerPrefab);
			go.name = "Bot";
			go.AddComponent<BotAiComponent>();

			return go;
		}

		public SkinComponent GetSkin(SkinTypes type)
		{
			// Find returns the first skin entry whose Type matches; Instantiate makes a new copy
			// on each call, so every caller gets its own skin.
			return Object.Instantiate(_config.View.Skins.Find(x => x.Type == type).Skin).GetComponent<SkinComponent>();
		}
		
		public void Init(PrefabsSet prefabs, CConfig settings)
		{
			_prefabs = prefabs;
			_config = settings;
		}
	}
}
