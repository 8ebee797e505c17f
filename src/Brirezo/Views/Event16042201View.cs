/*
 * Inspector references for the event map screen: LWF background, prefabs for map markers, shop and
 * character icons, map UI roots, room points, a repair-rate digit display, header, how-to and
 * quest buttons, a clear popup, points counter and title image, with no logic of its own.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event16042201View : Brirezo.Core.View
    {
        public Transform rootT;
        public RectTransform OverlayRectT;

        public LWFPX LWF_BG;

        public GameObject mapMCprefab;
        public GameObject mapMC_notfindprefab;
        public GameObject mapShopPrefab;
        public GameObject CharaIconPrefab;
        public GameObject mapUIRootObj;

        public mapPoints mapPointRoot;

        public RectTransform mapUIrootRectT;

        public RepairRate repair;

        public GameObject LWFefObj_addQuest;

        public PopupHeader header;

        public Button HowToButton;

        public Button QuestButton;

        public BirthDayPopup clear_popup;

        public NumericText eventPointCount;

        public ImageLazyLoader titleImage;
    }
}
