using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>
    /// Sits in the first scene beside the managers and starts the game: it registers the build's
    /// store switches, and once CMain is registered it loads the menu from the boot screen.
    /// </summary>
    public class GameStarter : MonoBehaviour
    {
        private async void Start()
        {
            App.Common.Register(new CBPLogAsset { ads_iap = true });
            var main = await App.Common.ResolveAsync<CMain>();
            main.MenuScenarios.Load.Execute(LoadMenuReferrer.BootScreen);
        }
    }
}
