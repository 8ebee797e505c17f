/*
 * Holds the assignment popup's scene references: the header, the slot root, the card box list, the
 * slots in index order and the all-remove button.
 */
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Views.Event16052701;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event16052701AssignPopupView : Brirezo.Core.View
    {
        public PopupHeader header;
        public GameObject assignRoot;
        public CardBoxList cardBoxList;
        public Event16052701AssignCharacter[] ac;
        public Button AllRemoveButton;
        
    }
}
