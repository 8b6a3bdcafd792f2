/*
 * Declares the camera contract: Input commands that other code executes to set the game camera,
 * switch to the menu camera, set an orbit target or request a match-end screenshot. Output
 * reactive properties hold the current game, menu and UI cameras and the captured screenshot
 * sprite.
 */
using Common;
using SyvaNix.SomethingIO.Components;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CCameraManager : Contract<CCameraManager>
    {
        [Input] public readonly ReactiveCommand<Transform> SetGameCamera = new ReactiveCommand<Transform>();
        [Input] public readonly ReactiveCommand SetMenuCamera = new ReactiveCommand();
        [Input] public readonly ReactiveCommand<Transform> SetTargetForOrbit = new ReactiveCommand<Transform>();

        [Output] public readonly ReactiveProperty<GameCamera> GameCamera = new ReactiveProperty<GameCamera>();
        [Output] public readonly ReactiveProperty<MenuCamera> MenuCamera = new ReactiveProperty<MenuCamera>();
        [Output] public readonly ReactiveProperty<Camera> UICamera = new ReactiveProperty<Camera>();

        [Input] public readonly ReactiveCommand TakeMatchEndedScreenshot = new ReactiveCommand();
        [Output] public readonly ReactiveProperty<Sprite> MatchEndedScreenshot = new ReactiveProperty<Sprite>();
    }
}
