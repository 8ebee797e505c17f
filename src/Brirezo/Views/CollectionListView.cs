/*
 * Holds the scene references the collection action drives: the slider and its rotating page
 * content, the pager and its button prefab, navigation buttons, one tab button per shelf type with
 * a matching selected-state object, and the groups shown per unlocked shelf.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class CollectionListView : Brirezo.Core.View
    {
        public FlexSlider flexSlider;
        public FlexSliderRotationContent flexSliderContent;
        public HorizontalLayoutGroup pager;
		public Button backButton;
        public GameObject CollectionPageButton;

		public Button staffButton;
		public Button exStaffButton;
		public Button specialStaffButton;
        public Button collaboStaffButton;
		public Button questBookButton;

		public GameObject selectStaffButton;
		public GameObject selectExStaffButton;
		public GameObject selectSpecialStaffButton;
        public GameObject selectCollaboStaffButton;
        
		public GameObject pagerGroup;
		public GameObject buttonGroup;
		public GameObject exButtonGroup;
		public GameObject specialButtonGroup;
        public GameObject collaboButtonGroup;
    }
}
