/*
 * Turns the NumericUpDown on the same object into a quantity picker whose upper limit is the
 * smaller of the owned amount and the maximum set in the scene. Start records that scene maximum
 * and forwards the control's change notifications as ChangeEvent. Start must run before
 * SetQuantity or Initialize: before it, m_max is 0 and the cap becomes 0.
 */
using System;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brirezo.Views.Event2015Halloween
{
	[RequireComponent(typeof(NumericUpDown))]
	public class NumberEditor : MonoBehaviour
	{
		[SerializeField]
		UnityEngine.UI.Image m_icon;

		[SerializeField]
		NumericText m_hasQuantityIndicator;

		NumericUpDown m_upDownUI;
		NumericUpDown upDownUI
		{
			get
			{
				return m_upDownUI != null
					? m_upDownUI
					: m_upDownUI = GetComponent<NumericUpDown>();
			}
		}

		public event Action ChangeEvent;

		int m_max;

		public int quantity
		{
			get { return upDownUI.number; }
			set { upDownUI.number = value; }
		}

		public void Start()
		{
			m_max = upDownUI.max;
			upDownUI.onChange.AddListener(_ => ChangeEvent());
		}

		public void Initialize(JsonDictionary raw)
		{
			SetQuantity(raw);
			upDownUI.number = 0;
		}

		public void SetQuantity(JsonDictionary raw)
		{
			var quantity = (int)raw["quantity"];
			m_hasQuantityIndicator.number = quantity;
			// For example, owning 3 with a scene maximum of 99 caps the picker at 3, while owning
			// 500 caps it at 99.
			upDownUI.max = Mathf.Min(quantity, m_max);
			upDownUI.number = upDownUI.number;
		}
	}
}
