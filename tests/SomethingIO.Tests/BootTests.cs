/*
 * Boots a bare game and waits for the UI manager and a shown loading screen, then for the network
 * check to reach Connected. It then checks that a network manager switched off and on still
 * handles a new check.
 */
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.UI;
using Xunit;

namespace SomethingIO.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootShowsLoadingAndFinishesTheConnectionCheck()
        {
            using var game = new TestGame();

            TestGame.RunUntil(() => TestGame.Contract<CUIManager>() != null && TestGame.Menu<UILoading>().State == VisbilityStates.Shown, 5, "loading shown");
            var network = TestGame.Contract<CNetworkManager>();
            TestGame.RunUntil(() => network.InternetStatus.Value == NetworkManager.InternetStatus.Connected, 10, "connection check");

            // Switched off and on again, the network manager still takes the next check.
            var manager = UnityEngine.Object.FindObjectOfType<NetworkManager>();
            manager.enabled = false;
            manager.enabled = true;
            network.UpdateConnectionStatus.Execute(5);
            // A new check first resets the status to None at once and only later settles on
            // Connected again.
            Assert.Equal(NetworkManager.InternetStatus.None, network.InternetStatus.Value);
            TestGame.RunUntil(() => network.InternetStatus.Value == NetworkManager.InternetStatus.Connected, 10, "second check");
        }
    }
}
