/*
 * Inspector references for the conversation popup; floorImages is indexed by room_id minus one,
 * and tapArea drives the speed-up, skip and close.
 */
namespace Brirezo.Views
{
    using Brirezo.Components;
    using Brirezo.Core;
    using Brirezo.Helpers;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 会話ポップアップView.
    /// </summary>
    public class Event16042201_TalkPopupView : View
    {
        public ImageLazyLoader charaFullImage;
        public Sprite[] floorImages;
        public Image UI_floorImage;
        public Text CharaNametext;
        public Text MessageText;
        public GameObject MessageWindow;

        public Button tapArea;
        public PopupHeader header;
    }
}
