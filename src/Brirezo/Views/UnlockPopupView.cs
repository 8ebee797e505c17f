/*
 * Holds the unlock popup's references: header, owned-count text, caution object, and the unlock
 * and cancel buttons that UnlockPopupAction wires up.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Views;
using Brirezo.Core;
using Brirezo.Components;
using UnityEngine.Events;

namespace Brirezo.Views
{
    public class UnlockPopupView : Core.View
    {
        public PopupHeader header;
        public Text haveCount;
        public GameObject caution;
        public Button unlockButton;
        public Button cancelButton;

    }
}
