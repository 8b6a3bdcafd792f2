/*
 * Sets up a persistent app-wide controller that survives scene loads and copies its serialized
 * item and mission data into the shared CMain contract. It then subscribes the contract's streams
 * to scene loading, to scenario objects, and to toggling two in-game root objects. Only after that
 * wiring is in place does it register the contract with App.Common and await the PlayFab manager.
 * All subscriptions share one CompositeDisposable, which is cleared on disable.
 */
using System;
using UnityEngine;
using UniRx;
using Common;
using DG.Tweening;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Scenarios;
using SyvaNix.SomethingIO.UI;
using UnityEngine.SceneManagement;
using Common.Scenario;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.Managers
{
	public class MainManager : MonoBehaviour
	{
		[SerializeField] private ItemsData _itemsData;
		[SerializeField] private MissionsData _missionsData;
		[SerializeField] private GameObject _ingameManagersRoot;
		[SerializeField] private GameObject _ingameSystemsRoot;

		private CMain _contract;
	    private CPlayFabManager _playFab;

        /// <summary>
        /// OnDisable calls Clear rather than Dispose, which keeps this container usable so a later
        /// OnEnable can add fresh subscriptions to it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Because this is async void, the code after the await runs later, so _playFab stays null
        /// until ResolveAsync completes.
        /// </summary>
        private async void OnEnable()
        {
	        Debug.Log("dev--------------------------------100000000016666：" + name);
	        DontDestroyOnLoad( gameObject );
	        _contract = this.Get<CMain>();
	        _contract.ItemsData.Value = _itemsData;
	        _contract.MissionsData.Value = _missionsData;

	        _contract.Scenes.Load.Subscribe(LoadSceneAsync).AddTo(_disposables);

            BindScenarios();

            _contract.SetIngameManagersActive.Subscribe(val => _ingameManagersRoot.SetActive(val)).AddTo(_disposables);
            _contract.SetIngameSystemsActive.Subscribe(val => _ingameSystemsRoot.SetActive(val)).AddTo(_disposables);
            
            // Registration comes after all subscriptions are attached, so anything resolving CMain
            // gets an already wired contract.
            App.Common.Register(_contract);
            
            
            _playFab = await App.Common.ResolveAsync<CPlayFabManager>();

            // FindObjectsOfTypeAll includes inactive objects. For each Text showing "00 : 00", it
            // logs the names of four ancestors and the parent's component types.
            var texts = FindObjectsOfTypeAll(typeof(Text)) as Text[];
            Debug.Log("dev6--------------------------:count:" + texts.Length);
            foreach (var text in texts)
            {
	            Debug.Log("dev6--------------------------:text:" + text.text);
	            if (text.text == "00 : 00")
	            {
		            Debug.Log("dev6--------------------------:name:" + text.name);
		            Debug.Log("dev6--------------------------:namep:" + text.transform.parent.name);
		            Debug.Log("dev6--------------------------:namepp:" + text.transform.parent.parent.name);
		            Debug.Log("dev6--------------------------:nameppp:" + text.transform.parent.parent.parent.name);
		            Debug.Log("dev6--------------------------:namepppp:" + text.transform.parent.parent.parent.parent.name);
		            foreach (var component in text.transform.parent.GetComponents<Component>())
		            {
			            Debug.Log("dev6--------------------------:nameptype:" + component.GetType());
		            }
	            }
            }

            var uis = FindObjectsOfTypeAll(typeof(UIBase)) as UIBase[];
            Debug.Log("dev6--------------------------:count:" + uis.Length);
            foreach (var ui in uis)
            {
	            Debug.Log("dev6--------------------------:name:" + ui.name + ":type:" + ui.GetType());
            }
        }

        private void BindScenarios()
        {
            _contract.MenuScenarios.Load.SubscribeScenario( new LoadMenuScenario() );

            _contract.GameScenarios.LoadGame.SubscribeScenario( new StartGameScenario() );
            _contract.GameScenarios.MatchEnded.SubscribeScenario( new MatchEndedScenario() );
        }

        private void LoadSceneAsync(Scenes scene)
        {
	        var cs = _contract.Scenes;

	        // Resetting progress before OnBeginLoading keeps listeners from seeing the previous
	        // load's final value.
	        cs.Progress.Value = 0;
	        cs.OnBeginLoading.Execute(scene);
	        
	        // The enum member's name is used as the scene name. OnEndLoading fires in the
	        // completion callback, after the last progress update.
	        SceneManager.LoadSceneAsync(scene.ToString())
		        .AsAsyncOperationObservable(new System.Progress<float>(p => cs.Progress.Value = p))
		        .Subscribe(_ => { }, 
	            () => cs.OnEndLoading.Execute(scene)
	            );
        }

        private void OnDisable()
        {
            _disposables.Clear();
        }

        private void Awake()
        {
	        Debug.Log("dev--------------------------------1000000000177777");
        }
    }
}
