/*
 * Inspector references for the effect popup: the LWF player, the tap area and the header.
 */
using UnityEngine.UI;
using Or.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event17072801_EF1_PopupView : Brirezo.Core.View
    {
       	public LWFPX effectLWF;
        public Button tapArea;
        public PopupHeader header;
    }
}
