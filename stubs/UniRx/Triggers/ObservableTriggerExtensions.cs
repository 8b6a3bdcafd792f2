// Stand-in for UniRx.Triggers' trigger observables: a hidden component on the object receives the
// engine's OnTriggerEnter/Stay/Exit messages and hands each collider on to its subscribers.
using System;
using System.Linq;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component) =>
            Trigger(component).Enter;

        public static IObservable<Collider> OnTriggerStayAsObservable(this Component component) =>
            Trigger(component).Stay;

        public static IObservable<Collider> OnTriggerExitAsObservable(this Component component) =>
            Trigger(component).Exit;

        private static ObservableTriggerTrigger Trigger(Component component)
        {
            var go = component.gameObject;
            return go.Components.OfType<ObservableTriggerTrigger>().FirstOrDefault(t => t)
                ?? (ObservableTriggerTrigger)go.AddComponent(typeof(ObservableTriggerTrigger));
        }
    }
}
