/*
 * Shows the add button only when Initialize gets true, and turns a selection highlight on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using UnityEngine.Events;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views.Territory
{
	public class ExpanderAddIcon : MonoBehaviour
	{
		public Button addButton;
		public GameObject active;

		public void Initialize(bool isFirst)
		{
			addButton.gameObject.SetActive (isFirst);
		}

		public void Select()
		{
			active.gameObject.SetActive (true);
		}

		public void UnSelect()
		{
			active.gameObject.SetActive (false);
		}
	}
}
