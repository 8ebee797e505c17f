/*
 * Holds the transmigration screen's header, card list and status panel, plus the objects that mark
 * whether transmigration is possible.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Views.Transmigration;
using UnityEngine;

namespace Brirezo.Views
{
    public class TransmigrationView : Brirezo.Core.View
    {
        public PopupHeader header = null;

        public CardBoxListSimple cardBoxList = null;

        public GameObject disableBoard = null;
        public GameObject messageWindow = null;
        public GameObject enableText = null;
        public GameObject disableText = null;

        public TransmigrationStatusPanel statusPanel = null;

        /// <summary>
        /// A true enable hides the disabling board and shows the enable text; false does the
        /// reverse.
        /// </summary>
        public void SwitchView(bool enable)
        {
            disableBoard.gameObject.SetActive(!enable);
            enableText.SetActive(enable);
            disableText.SetActive(!enable);
        }
    }
}
