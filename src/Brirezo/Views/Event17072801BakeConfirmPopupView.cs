/*
 * Holds the UI references that the bake confirm action fills and toggles; confirmButton and
 * confirmButton_dis are shown one at a time, as are the two caution texts.
 */
using Brirezo.Core;
using Or.Serialization;
using Brirezo.Helpers;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17072801BakeConfirmPopupView : Brirezo.Core.View
    {
        public ImageLazyLoader ItemIconLazyLoader;
        public Text text_ItemName;
        public Text text_maintext;
        public GameObject text_caution_Item;
        public GameObject text_caution_Equipment;
        public Text text_needCount;
        public Text text_haveCount;
        public Button confirmButton;
        public GameObject confirmButton_dis;
        public Button closeButton;
    }
}
