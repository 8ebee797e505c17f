/*
 * Holds scene references for an event screen: title image, three LWF animations, five buttons, a
 * popup header, a resource gauge with its button, a count label and a marker object. It has no
 * logic of its own, and other code reads and wires these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16102801View : Brirezo.Core.View
    {
        public ImageLazyLoader titleImage;
        public LWFPX LWF_MenNoren;
        public LWFPX LWF_WomenNoren;
        public LWFPX LWF_FirstBath;
        public Button MenButton;
        public Button WomenButton;
        public Button ShopButton;
        public Button HowToButton;
        public Button QuestButton;
        public PopupHeader header;
        public ResourceGauge magicUI;
        public Button magicButton;
        /// <summary>
        /// Only this NumericText shows a count on the screen.
        /// </summary>
        public NumericText EventResourceCount_text;
        public GameObject shopNew;
    }
}
