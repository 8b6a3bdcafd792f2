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
        }
    }
}
