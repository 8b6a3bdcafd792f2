/*
 * Checks the contract registry and scenario wiring without starting a game: ResolveAsync before
 * and after a registration, disposing registrations out of order, the separate in-game registry,
 * and a scenario subscribed to a reactive command. Each test uses its own contract type and
 * disposes every registration it makes, because the registries are shared across the process.
 */
using System.Collections.Generic;
using Common;
using Common.Scenario;
using UniRx;
using Xunit;

namespace SomethingIO.Tests
{
    /// <summary>The registry and scenario rules the game's managers rely on.</summary>
    public class FrameworkTests
    {
        private class CSample : Contract<CSample>
        {
        }

        private class COther : Contract<COther>
        {
        }

        private class CIngame : Contract<CIngame>
        {
        }

        private class Recorder : Scenario<int>
        {
            public readonly List<int> Runs = new List<int>();

            public override void Run(int value) => Runs.Add(value);
        }

        [Fact]
        public void ResolveAsyncCompletesAtOnceWhenRegisteredAndOnTheLaterRegisterOtherwise()
        {
            // Asked before any registration, the task stays pending; registering the contract then
            // completes it with that same contract.
            var early = App.Common.ResolveAsync<CSample>();
            Assert.False(early.IsCompleted);

            var contract = new CSample();
            using (App.Common.Register(contract))
            {
                Assert.Same(contract, early.Result);
                var late = App.Common.ResolveAsync<CSample>();
                Assert.True(late.IsCompleted);
                Assert.Same(contract, late.Result);
            }
            // Disposing the registration removes it, so Resolve then gives null.
            Assert.Null(App.Common.Resolve<CSample>());
        }

        [Fact]
        public void DisposingAnOlderRegistrationKeepsTheNewerOne()
        {
            var first = new COther();
            var second = new COther();
            var old = App.Common.Register(first);
            using (App.Common.Register(second))
            {
                // Removing the older registration while the newer one stands leaves the newer one
                // resolved.
                old.Dispose();
                Assert.Same(second, App.Common.Resolve<COther>());
            }
        }

        [Fact]
        public void IngameContractsAreApartFromTheCommonOnes()
        {
            using (App.IngameVisibleOnly.Register(new CIngame()))
            {
                Assert.NotNull(App.IngameVisibleOnly.Resolve<CIngame>());
                Assert.Null(App.Common.Resolve<CIngame>());
            }
            Assert.Null(App.IngameVisibleOnly.Resolve<CIngame>());
        }

        [Fact]
        public void AScenarioRunsOncePerCommand()
        {
            var command = new ReactiveCommand<int>();
            var scenario = new Recorder();
            command.SubscribeScenario(scenario);

            command.Execute(1);
            command.Execute(2);

            // Each Execute runs the scenario once, in order, with the command's value.
            Assert.Equal(new[] { 1, 2 }, scenario.Runs);
        }
    }
}
