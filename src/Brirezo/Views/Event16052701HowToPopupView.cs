/*
 * Scene references for the how-to popup: the image it sizes and its header.
 */
using Brirezo.Core;
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event16052701HowToPopupView : Brirezo.Core.View
    {
        public Image howToImage;
        public PopupHeader header;
    }
}
