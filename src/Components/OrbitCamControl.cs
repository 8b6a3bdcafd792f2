using Common;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SyvaNix.SomethingIO.Components
{
	/// <summary>
	/// Reports horizontal drag from UI pointer events for the menu camera to read.
	/// </summary>
	public class OrbitCamControl : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		public float DeltaX { get; private set; }

		public bool IsDrag { get; private set; }

		public void OnDrag(PointerEventData eventData)
		{
			IsDrag = true;
			// Holds only the latest frame's delta, not a running total.
			DeltaX = eventData.delta.x;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			IsDrag = false;
		}
	}
}
