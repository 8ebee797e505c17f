/*
 * Holds the inspector references for the event top screen. These are the header, the Images that
 * receive event sprites, the event item count text, the five navigation buttons, the new-item and
 * mission markers, a resource indicator, and two background animation players that the action
 * initialises.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17111701View : Brirezo.Core.View
    {
        public PopupHeader Header;
        public Image TitleImage;
        public Image TopImage;
        public Image QuestImage;
        public Image ShopImage;
        public Image QuestButtonImage;
        public Image ShopButtonImage;
        public Image GachaButtonImage;
        public Image CopylightImage;
        public Text EventItem;
        public Button HowToButton;
        public Button GachaButton;
        public Button ShopButton;
        public Button QuestButton;
        public Button MissionButton;
        public GameObject ShopNew;
        public GameObject Exclamation;
        public ResourceIndicator resource;
        public Or.UI.LWFPX lwf_Bg;
        public Or.UI.LWFPX lwf_Bg_add;
    }
}
