using System;
using UniRx;
using UnityEngine;

namespace Common
{
    /// <summary>A scenario runs a sequence of steps each time its command fires.</summary>
    public abstract class Scenario<T>
    {
        public abstract void Run(T value);

        protected void Log(string message) => Debug.Log($"[{GetType().Name}] {message}");
    }
}

namespace Common.Scenario
{
    public static class ScenarioExtensions
    {
        /// <summary>Runs the scenario for every value the source sends.</summary>
        public static IDisposable SubscribeScenario<T>(this IObservable<T> source, Scenario<T> scenario) =>
            source.Subscribe(scenario.Run);
    }
}
