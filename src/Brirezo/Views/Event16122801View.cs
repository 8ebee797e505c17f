/*
 * Scene references for the event screen. They include the header with how-to and quest buttons,
 * point and floor texts, the food gauge and progress image, and assign and all-remove buttons with
 * their images. They also include start, stop and result buttons, line point objects, an LWFPX for
 * the result button, and a Feeder of type Event16122801feed that builds message lines.
 */
using UnityEngine;
using UnityEngine.UI;

using Or.UI;

using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event16122801View : Brirezo.Core.View
    {
        public PopupHeader           header;
        public Button                HowToButton;
        public Button                QuestButton;

		public NumericText           eventPointCount;
		public ImageLazyLoader       titleImage;
        public Event16122801ResourceFoodGauge foodGauge;
		public Event16122801ImageProgres Iprogress;
        public Text                   txt_Floor;

        public UnityEngine.UI.Text    txt_NeedFoods;

        public GameObject CardIcon;
        public Button            AssignButton;
		public Button            AllRemoveButton;
        public UnityEngine.UI.Image             AssignButtonImage;
        public UnityEngine.UI.Image             AllRemoveButtonImage;

        public GameObject        deckUIRootObj;
        public UnityEngine.UI.Button    startButton;
        public UnityEngine.UI.Button    stopButton;
        public UnityEngine.UI.Image    startButtonImage;
        public UnityEngine.UI.Image    stopButtonImage;

        public UnityEngine.UI.Button    resultButton;

        public Event16122801feed        Feeder;

        public GameObject[] LinePoints;

        public LWFPX                    LWF_ResultBtn;
    }
}
