/*
 * Holds the header with its close button and the image the guide loads into.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015HalloweenGuideView : Brirezo.Core.View
    {
        public PopupHeader header;
        public Image image;
    }
}
