/*
 * Holds the how-to popup's widgets: arrow buttons and the arrow objects whose visibility the
 * action toggles, the page image, the close header, and the root and template object used to
 * create pager buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Components;


namespace Brirezo.Views
{
    public class LargeBossHowToPopupView : Brirezo.Core.View
    {
        //ページスプライト
        public Sprite[] PagerSprites;

        //ページ矢印ボタンと矢印オブジェクト
        public Button Button_ArrowR;
        public Button Button_ArrowL;

        public GameObject Obj_ArrowR;
        public GameObject Obj_ArrowL;

        public Image howToImage;
        //閉じるボタン
        public PopupHeader header;

        public RectTransform pagerRoot;
        public GameObject pagerObj;
    }
}
