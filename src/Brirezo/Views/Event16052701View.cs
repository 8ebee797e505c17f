/*
 * Holds the scene references for the event's main screen: the how-to, quest, assign, all-remove,
 * start, stop and result buttons, the point counter, title image, food gauge, progress, floor and
 * needed-food texts, the feed and the line points. It has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16052701View : Brirezo.Core.View
    {
        public PopupHeader header;

        public Button HowToButton;
        public Button QuestButton;
        public NumericText eventPointCount;
        public ImageLazyLoader titleImage;
        public ResourceFoodGauge foodGauge;
        public ImageProgres Iprogress;
        public Text txt_Floor;
        public Text txt_NeedFoods;
        public GameObject CardIcon;
		public Button AssignButton;
        public Button AllRemoveButton;
        public GameObject deckUIRootObj;
        public Button startButton;
        public Button stopButton;
        public Button resultButton;
        public Event16052701feed Feeder;

        public GameObject[] LinePoints;
        public LWFPX LWF_ResultBtn;

        
    }
}
