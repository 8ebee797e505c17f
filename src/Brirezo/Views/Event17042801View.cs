/*
 * Widgets for the event top screen. The action fills the images from the event bundle or the
 * sprite cache, writes the event item count into EventItem, and toggles ShopNew from the server's
 * new-shop-item flag.
 */
using Brirezo.Components;
using Brirezo.Core;
using Or.UI;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17042801View : Brirezo.Core.View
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
        public GameObject ShopNew;
        public LWFPX lwf_Bg;
    }
}
