/*
 * Tests whether a point of a skin has floor below it: DoRaycast casts down up to 50 units against
 * the Floor layer and sets CanFall when nothing is hit.
 */
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
	public class SkinShapePoint : MonoBehaviour
	{
		/// <summary>
		/// One slot is enough since only whether anything was hit matters.
		/// </summary>
		readonly RaycastHit[] _raycastResults = new RaycastHit[1];

		[SerializeField] bool _isCenter;
		[SerializeField] LayerMask _raycastLayerMask;

		public bool IsCenter { get { return _isCenter; } }
		public bool CanFall { get; private set; }

		public void OnEnable()
		{
			// Replaces any mask set in the inspector with the Floor layer.
			_raycastLayerMask = LayerMask.GetMask("Floor");
		}

		public void OnDisable()
		{
		}

		public bool DoRaycast()
		{
			var hitCount = Physics.RaycastNonAlloc(
				transform.position, Vector3.down, _raycastResults,
				50, _raycastLayerMask);

			CanFall = hitCount < 1;
			return CanFall;
		}
	}
}
