// Stand-in for UniRx.Triggers' pointer triggers: components that turn pointer down and click on their object into observables.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Each trigger forwards its pointer event to a Subject, and the extensions reuse or add the
    /// component. Unlike UniRx's triggers, nothing completes these streams on destroy.
    /// </summary>
    public class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
    {
        private readonly Subject<PointerEventData> _onPointerClick = new Subject<PointerEventData>();

        public void OnPointerClick(PointerEventData eventData)
        {
            _onPointerClick.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable()
        {
            return _onPointerClick;
        }
    }

    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        private readonly Subject<PointerEventData> _onPointerDown = new Subject<PointerEventData>();

        public void OnPointerDown(PointerEventData eventData)
        {
            _onPointerDown.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return _onPointerDown;
        }
    }

    public static class ObservablePointerTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerClickTrigger>(component).OnPointerClickAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerDownTrigger>(component).OnPointerDownAsObservable();
        }

        private static T GetOrAdd<T>(Component component) where T : Component
        {
            return component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();
        }
    }
}
