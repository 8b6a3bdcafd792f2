/*
 * Colours one reward marker by its index and achieved state and shows its reward count; index 0 is
 * returned to the pool instead.
 */
using DG.Tweening;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
	public class UISingleGMRewardElement : MonoBehaviour
	{
		private int _achievedIndex = -1;

		[SerializeField] private Image _triangleImage;
		[SerializeField] private Text _rewardCountText;

		[SerializeField] private Color _color1;
		[SerializeField] private Color _color2;
		
		public void Bind(int index, bool achieved,int reward = 0)
		{
			if (index == 0)
			{
				LeanPool.Despawn(this);
				return;
			}
			
			if (!achieved)
			{
				_triangleImage.color = Color.white;
			}
			else
			{
				// Kept across calls: after index 3 is bound as achieved, an unachieved index 5
				// gets _color2 while an unachieved 2 stays white.
				_achievedIndex      = index;
				_triangleImage.color = _color1;
			}
			
			if(index > _achievedIndex && !achieved)
				_triangleImage.color = _color2;
			
			// A zero reward leaves the current text unchanged.
			if(reward > 0)
				_rewardCountText.text = reward.ToString();
		}
	}
}
