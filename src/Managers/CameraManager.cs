/*
 * Connects a camera contract to the scene's game, menu and UI cameras. OnEnable subscribes to the
 * contract's commands, publishes the camera references and registers the contract with App.Common,
 * all tied to one disposable set that OnDisable clears. Switching to menu mode also hands the UI
 * camera to the UI manager once that manager resolves. A match-end screenshot is requested by
 * setting a flag and taken in the next LateUpdate, where the game camera is rendered offscreen,
 * blurred and published as a sprite.
 */
using System;
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CameraManager : MonoBehaviour
    {
        [SerializeField]
        private GameCamera _gameCamera;
        
        [SerializeField]
        private MenuCamera _menuCamera;
        
        [SerializeField]
        private Camera _uiCamera;

        [SerializeField]
        private Material _blurMaterial;

        /// <summary>
        /// Holds every subscription and the registration made in OnEnable; Clear disposes them but
        /// keeps the set usable, so a later OnEnable can fill it again.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables =
            new CompositeDisposable();

        private CCameraManager _contract;

        /// <summary>
        /// Set by the contract command and reset at the end of TakeScreenshot, so several requests
        /// arriving before the next LateUpdate collapse into one capture.
        /// </summary>
        private bool _takeScreenshot;
        
        private void OnEnable()
        {
            _contract = this.Get<CCameraManager>();

            _contract.SetGameCamera
                .Subscribe(SetGameCamera)
                .AddTo(_lifetimeDisposables);

            _contract.SetMenuCamera
                .Subscribe(_ => SetMenuCamera())
                .AddTo(_lifetimeDisposables);

            _contract.SetTargetForOrbit
                .Subscribe(SetTargetForOrbit)
                .AddTo(_lifetimeDisposables);

            _contract.GameCamera.Value = _gameCamera;
            
            _contract.MenuCamera.Value = _menuCamera;
            
            _contract.TakeMatchEndedScreenshot.Subscribe(_ => _takeScreenshot = true).AddTo(_lifetimeDisposables);
            
            // Polled every LateUpdate, after the frame's Update logic has run, and acts only while
            // the flag is set.
            Observable.EveryLateUpdate()
                .Where(_ => _takeScreenshot)
                .Subscribe(_ => TakeScreenshot())
                .AddTo(_lifetimeDisposables);   
            
            _contract.UICamera.Value = _uiCamera;


            // Да, возможно, это не лучшее место, но пока мучаться нет возможности 2021-09-22
            App.Common.Register(_contract).AddTo(_lifetimeDisposables);
        }
        
        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        private void SetGameCamera(Transform target)
        {
            _menuCamera.gameObject.SetActive(false);
            _gameCamera.Init(target);
        }
        
        private void SetMenuCamera()
        {
            _gameCamera.gameObject.SetActive(false);
            _menuCamera.Init();
            BindUICamera();
        }

        private void SetTargetForOrbit(Transform target)
        {
            _menuCamera.SetTargetForOrbit(target);
        }
        
        /// <summary>
        /// async void: the method returns at the await and the camera is bound whenever CUIManager
        /// resolves; SetMenuCamera does not wait for it or see its exceptions.
        /// </summary>
        private async void BindUICamera()
        {
            var uiManager = await App.Common.ResolveAsync<CUIManager>();
            uiManager.BindCamera.Execute(_uiCamera);
        }
        
        private void TakeScreenshot()
        {
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            _gameCamera.Cam.targetTexture = renderTexture;
            Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            _gameCamera.Cam.Render();
            RenderTexture.active = renderTexture;
            
            // Blur writes back into the same texture and leaves it as the active target, so
            // ReadPixels copies the blurred image.
            renderTexture = Blur(renderTexture, 8);
            
            screenShotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenShotTexture.Apply();
            
            _gameCamera.Cam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(renderTexture);
            
            _contract.MatchEndedScreenshot.Value = Sprite.Create(screenShotTexture, new Rect(0, 0, screenShotTexture.width, screenShotTexture.height),new Vector2(0.5f,0.5f));
            _takeScreenshot = false;
        }

        /// <summary>
        /// Yields a path such as dataPath/screen_1920x1080_ followed by the local time to the
        /// second and .png.
        /// </summary>
        private string ScreenShotName(int width, int height)
        {
            return string.Format("{0}/screen_{1}x{2}_{3:yyyy-MM-dd_HH-mm-ss}.png", 
                                 Application.dataPath, 
                                 width, height, 
                                 System.DateTime.Now);
        }
        
        /// <summary>
        /// Ping-pongs between the source and a temporary of equal size, applying the material on
        /// each Blit, so 8 iterations mean 16 passes; the returned texture is the source itself.
        /// </summary>
        private RenderTexture Blur(RenderTexture source, int iterations)
        {
            var blurRT = source;
            var blurMaterial = new Material(_blurMaterial);
            var temp = RenderTexture.GetTemporary(source.width, source.height);
            
            for (var i = 0; i < iterations; ++i)
            {
                Graphics.SetRenderTarget(temp);
                GL.Clear(true, true, Color.black);
                Graphics.Blit(blurRT, temp, blurMaterial);

                Graphics.SetRenderTarget(blurRT);
                GL.Clear(true, true, Color.black);
                Graphics.Blit(temp, blurRT, blurMaterial);
            }

            RenderTexture.ReleaseTemporary(temp);
            return blurRT;
        }
    }
}
