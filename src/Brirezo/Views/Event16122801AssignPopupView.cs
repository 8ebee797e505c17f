/*
 * Scene references for the assignment popup: its header, the card list, the all-remove button and
 * the slot array ac, whose element order sets each slot's index.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using UniRx;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Views.Event16122801;

namespace Brirezo.Views
{
    public class Event16122801AssignPopupView : Brirezo.Core.View
    {
        // 見出し
        public PopupHeader       header;
        public GameObject        assignRoot;
        public CardBoxList       cardBoxList;
        public Event16122801.Event16122801AssignCharacter[] ac;
        public Button            AllRemoveButton;
    }

}
