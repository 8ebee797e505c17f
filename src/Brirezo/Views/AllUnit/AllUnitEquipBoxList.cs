/*
 * Rebuilds an equipment list box from a JSON collection, creating one icon per entry and routing
 * each icon's button click to the list's OnClickIcon. Initialize only delegates to Refresh, and
 * every Refresh clears the old icons and starts again.
 */
using Brirezo.Components;
using Brirezo.Models;
using UniRx;
using UnityEngine.UI;
using Or;
using Or.Serialization;
using DI = Or.DI;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitEquipBoxList : ListBox<EquipBoxIcon>
	{

		public ScrollRect _scrollRect;


		public void Initialize(JsonCollection equipments)
		{
			Refresh (equipments);
		}

		public void Refresh(JsonCollection equipments)
		{
            var tutorialService = DI.Container.Get<Services.TutorialService>();
            // Vertical scrolling is turned off only while the tutorial's current stage equals
            // 2000.
            _scrollRect.vertical = tutorialService.currentStage != 2000;
            
            if(lightUI != null) {
				lightUI.SetActive (false);
				lightUI.transform.SetParent (placeHolder.transform);
			}

			Clear ();

			var icons = new System.Collections.Generic.List<EquipBoxIcon> ();
			// A null collection leaves the list empty rather than failing.
			if (equipments != null) {
				foreach (var equipment in equipments) {
					var obj = InnerInstantiateObject ();
					EquipBoxIcon icon = obj.GetComponent<EquipBoxIcon> ();
					// The foreach variable is captured per iteration, so each subscription passes
					// its own icon.
					icon.button.OnClickAsObservable ().Subscribe (_ => OnClickIcon (icon));
					icon.Initialize ((int)equipment["icon_id"], (JsonDictionary)equipment);
					icons.Add (icon);
				}
			}
			m_icons = icons.ToArray ();
			// The selection is reset because the previously selected icon belongs to the cleared
			// set.
			selectedIcon = null;
		}

	}
}
