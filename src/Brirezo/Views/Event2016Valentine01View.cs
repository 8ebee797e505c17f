/*
 * Exposes a close button, two images and a message text to the code driving this view.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event2016Valentine01View : Brirezo.Core.View
    {
        public Button closeButton;
        public Image chara;
        public Image sign;
        public Text message;
    }
}
