/*
 * Holds the scene references for the territory screen: its background, header, building
 * animations, the LWF players for the atelier, selection, greenery and clouds, and the building
 * and category buttons.
 */
namespace Brirezo.Views
{
    using Brirezo.Components;
    using Brirezo.Core;
    using Brirezo.Views.Territory;
    using Or.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class TerritoryView : View
    {
        public TerritoryBackground territoryBackground;

        public PopupHeader header;

        public TerritoryBuildingLWF buildingLWFs;

        public LWFPlayer atelierLWF;
        public LWFPlayer selectPlayer;

        public LWFPlayer greenMc;
        public LWFPlayer cloudMc;    

        public Transform buttons;
        public BuildingButtons[] buildingsButtons;
        public GameObject categoryButtons;
        public Button officeButton;
        public Button resourceButton;
        public Button publicityButton;
        public Button productButton;
        public Button atelierButton;
    }
}
