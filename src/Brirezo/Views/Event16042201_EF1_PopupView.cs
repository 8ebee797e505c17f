/*
 * Inspector references for the effect popup: the LWF player, a full-screen tap area and a header.
 */
namespace Brirezo.Views
{
    using Brirezo.Components;
    using Brirezo.Core;

    using Or.UI;

    using UnityEngine.UI;

    /// <summary>
    /// 会話イベントエフェクト後のポップアップView.
    /// </summary>
    public class Event16042201_EF1_PopupView : View
    {
        public LWFPX effectLWF;
        public Button tapArea;
        public PopupHeader header;
    }
}
