/*
 * Maps each unit's slot to a serialized status indicator. Add initializes and returns the
 * indicator at model.slot, Reset resets all of them, and visible shows or hides the panel through
 * the alpha.
 */
using UnityEngine;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(CanvasGroup))]
	public class DeckPanel : MonoBehaviour
	{
		private CanvasGroup m_group;

		[SerializeField]private UnitStatusIndicator[] m_unitStatusIndicators;
		
		private CanvasGroup group
		{
			get
			{
				if (m_group != null) return m_group;
				return m_group = GetComponent<CanvasGroup>();
			}
		}

		public bool visible
		{
			get{return group.alpha > 0f;}
			set{group.alpha = value ? 1 : 0;}
		}

		public UnitStatusIndicator Add(Models.Unit model)
		{
			// A slot outside the array throws IndexOutOfRangeException.
			var indicator = m_unitStatusIndicators[model.slot];
			indicator.Initialize(model);

			return indicator;
		}

		public void Reset()
		{
			System.Array.ForEach(m_unitStatusIndicators,
			(UnitStatusIndicator indicator) => {
				indicator.Reset();
			});
		}

		public UnitStatusIndicator GetStatusIndicator(int slot)
		{
			return m_unitStatusIndicators[slot];
		}

	}
}
