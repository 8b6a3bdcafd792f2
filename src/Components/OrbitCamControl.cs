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
		public float DeltaX { get; set; }

		public bool IsDrag { get; private set; }

		public void OnDrag(PointerEventData eventData)
		{
			IsDrag = true;
			// Holds only the latest drag event's delta, not a running total; the reader zeroes it once
			// used, as a finger held still sends no drag event.
			DeltaX = eventData.delta.x;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			IsDrag = false;
		}
	}
}
