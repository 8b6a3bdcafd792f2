using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Sits in the first scene beside the managers and starts the game: once CMain is registered it
    /// loads the menu from the boot screen.
    /// </summary>
    public class GameStarter : MonoBehaviour
    {
        private async void Start()
        {
            var main = await App.Common.ResolveAsync<CMain>();
            main.MenuScenarios.Load.Execute(LoadMenuReferrer.BootScreen);
        }
    }
}
