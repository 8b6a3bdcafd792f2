// Stand-in for UniRx.Triggers.ObservableTriggerTrigger: the hidden receiver of the trigger
// messages; its streams complete when the object is destroyed.
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Subjects exist from construction, so a subscriber arriving after OnDestroy is completed at
    /// once.
    /// </summary>
    internal sealed class ObservableTriggerTrigger : MonoBehaviour
    {
        [NonSerialized]
        internal readonly Subject<Collider> Enter = new Subject<Collider>();

        [NonSerialized]
        internal readonly Subject<Collider> Stay = new Subject<Collider>();

        [NonSerialized]
        internal readonly Subject<Collider> Exit = new Subject<Collider>();

        private void OnTriggerEnter(Collider other) => Enter.OnNext(other);

        private void OnTriggerStay(Collider other) => Stay.OnNext(other);

        private void OnTriggerExit(Collider other) => Exit.OnNext(other);

        private void OnDestroy()
        {
            Enter.OnCompleted();
            Stay.OnCompleted();
            Exit.OnCompleted();
        }
    }
}
