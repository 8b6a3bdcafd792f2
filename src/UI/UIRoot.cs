/*
 * Holds serialized references to shared UI parts and exposes them as read-only properties. It
 * switches between the menu and in-game window sets, and manages a comics overlay and badge
 * updates. ShowComics creates the comics canvas once, as a sibling of this object, and wires its
 * buttons. HideComics marks the comics as viewed in user data, saving only on the first change,
 * and then destroys the canvas. Badge calls are passed on to the BadgeController, and ReloadBadge
 * first waits for it to report that it is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Serializables;
using SyvaNix.SomethingIO.Systems;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BadgeTargetType = SyvaNix.SomethingIO.Managers.BadgeTargetType;

namespace SyvaNix.SomethingIO.UI
{
    public class UIRoot : MonoBehaviour
    {
        [SerializeField]
        private Image _mainBackground;
        public Image MainBackground => _mainBackground;

        [SerializeField]
        private UICloseButton _uiCloseButton;
        public UICloseButton UICloseButton => _uiCloseButton;
        
        [SerializeField]
        private UICurrencyPanel _uiCurrencyPanel;
        public UICurrencyPanel UICurrencyPanel => _uiCurrencyPanel;

        [SerializeField]
        private Transform _botInfosHolder;
        public Transform BotInfosHolder => _botInfosHolder;

        [SerializeField]
        private GameObject _comicsCanvasPrefab;
        private GameObject _comicsCanvasGo;
        private Comics _comics;

        [SerializeField]
        private Joystick _joystick;
        public Joystick Joystick => _joystick;

        [SerializeField]
        private OrbitCamControl _orbitCamControl;
        public OrbitCamControl OrbitCamControl => _orbitCamControl;
        
        [SerializeField]
        private UIPopup _popup;
        public UIPopup Popup => _popup;

        [SerializeField]
        private BadgeController _badgeController;

        [SerializeField]
        private List<UIBase> _availableMenus;
        public List<UIBase> AvailableMenus => _availableMenus;

        public enum WindowBlocksEnum
        {
            Menu = 0,
            Game = 1
        }

        [SerializeField]
        private List<GameObject> _inMenuWindows;

        [SerializeField]
        private List<GameObject> _inGameWindows;

        /// <summary>
        /// Each branch sets both lists, so a repeated call with the same block leaves the same
        /// state. Values outside the enum throw ArgumentOutOfRangeException.
        /// </summary>
        public void LoadWindows(WindowBlocksEnum block)
        {
            switch (block)
            {
                case WindowBlocksEnum.Menu:
                {
                    foreach (var window in _inMenuWindows)
                    {
                        window.SetActive(true);
                    }

                    foreach (var window in _inGameWindows)
                    {
                        window.SetActive(false);
                    }
                }
                    break;
                case WindowBlocksEnum.Game:
                {
                    foreach (var window in _inMenuWindows)
                    {
                        window.SetActive(false);
                    }

                    foreach (var window in _inGameWindows)
                    {
                        window.SetActive(true);
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(block), block, null);
            }
        }

        public void ShowComics()
        {
            // A live canvas reference means the comics are already showing, so repeated calls do
            // nothing.
            if(_comicsCanvasGo != null)
                return;
            
            // Parented to this object's parent rather than to this object.
            _comicsCanvasGo = Instantiate(_comicsCanvasPrefab, Vector3.zero, Quaternion.identity, transform.parent);
            _comics = _comicsCanvasGo.GetComponent<Comics>();

            // Button clicks are routed to the Comics instance's own handlers.
            _comics.NextComicsButton.OnClickAsObservable().Subscribe(a => _comics.OnNextComicsButton());
            _comics.SkipPageButton.OnClickAsObservable().Subscribe(a => _comics.OnSkipButton());
            
            _comics.ShowFirstPage();
        }
        
        public async void HideComics()
        {
            var userData = await App.Common.ResolveAsync<CUserDataManager>();
            // Saving only when the flag flips avoids rewriting user data on later hides.
            if (!userData.ComicsViewed.Value)
            {
                userData.ComicsViewed.Value = true;
                userData.SaveUserData.Execute();
            }
            
            // The null check lets HideComics run even when no comics were shown.
            if (_comicsCanvasGo != null)
                Destroy(_comicsCanvasGo);
        }
        
        private void Awake()
        {
            Debug.Log("zys--------------------------------1000000000188888");
        }

        public async void ReloadBadge(BadgeTargetType bType)
        {
            // Waits for the first true value from IsInitialized, so DoBadge only runs on an
            // initialized controller.
            await _badgeController.IsInitialized.Where(val => val).First();
            _badgeController.DoBadge(bType);
        }

        public void SetItemInstanceAsViewed(string id)
        {
            _badgeController.SetItemInstanceAsViewed(id);
        }
        
        public void SetItemInstanceAsReplaced(string id)
        {
            _badgeController.SetItemInstanceAsNeedForReplaced(false, id);
        }
    }
}
