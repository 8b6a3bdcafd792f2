/*
 * Holds a skin category for a UI element, set in the Inspector or through SetCategory. It caches
 * its RectTransform and LayoutElement in Awake, so both properties are null until Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using SyvaNix.SomethingIO.Data;
using UnityEngine.Events;
using UniRx;
using SyvaNix.SomethingIO.Items;

namespace SyvaNix.SomethingIO.UI
{
	public class UISkinCategory : MonoBehaviour
	{
		[SerializeField]
		private SkinCategory _category;

		public SkinCategory Category
		{
			get
			{
				return _category;
			}
		}

		//---------------------------------------------

		public RectTransform RectTrans
		{
			get;
			private set;
		}

		public LayoutElement LayoutElem
		{
			get;
			private set;
		}

		//---------------------------------------------

		//---------------------------------------------

		private void Awake()
		{
			// Either lookup yields null when that component is missing from the object.
			RectTrans = GetComponent<RectTransform>();
			LayoutElem = GetComponent<LayoutElement>();
		}

		//---------------------------------------------

		public void SetCategory(SkinCategory cat)
		{
			_category = cat;
		}
	}
}
