/*
 * Scene references for the how-to popup: the image that receives the loaded picture and the header
 * with its close button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using UniRx;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class Event16122801HowToPopupView : Brirezo.Core.View
    {
        public Image             howToImage;
        // 見出し
        public PopupHeader       header;
    }
}
