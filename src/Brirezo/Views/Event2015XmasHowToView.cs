/*
 * Scene references for the how-to popup: its header and guide image.
 */
using UnityEngine.UI;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class Event2015XmasHowToView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Brirezo.Helpers.ImageLazyLoader image;
    }
}
