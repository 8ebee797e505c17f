/*
 * Rebuilds the icon list from a JSON collection, one icon per entry, and routes each icon's button
 * clicks to OnClickIcon.
 */
using Brirezo.Components;
using UniRx;
using UnityEngine;
using Or.Serialization;

namespace Brirezo.Views.Territory
{
	public class ExpanderBoxList : ListBox<ExpanderBoxIcon>
	{
		public void Initialize(JsonCollection expanders)
		{
			Refresh(expanders);
		}

		public void Refresh(JsonCollection expanders)
		{
			// Hides the highlight and moves it under the placeholder before the old icons are
			// cleared.
			if (lightUI != null) {
				lightUI.SetActive (false);
				lightUI.transform.SetParent (placeHolder.transform);
			}

			Clear ();

			var list = new System.Collections.Generic.List<ExpanderBoxIcon> ();

			// A null collection leaves m_icons as an empty array.
			if (expanders != null) {
				foreach (JsonDictionary item in expanders) {
					var obj = InnerInstantiateObject ();
					var icon = obj.GetComponent<ExpanderBoxIcon> ();
					icon.button.OnClickAsObservable ().Subscribe (_ => {
						OnClickIcon (icon);
					});
					icon.Initialize (item);

					list.Add (icon);
				}
			}

			m_icons = list.ToArray ();

			// Each rebuild starts with no selected icon.
			selectedIcon = null;
		}
	}
}
