/*
 * Holds the character movie and the three finish effects chosen by effect type.
 */
using Brirezo.Components.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event2015HalloweenAnimationView : Brirezo.Core.View
    {
        public UILWFObject charaLwf;
        public UILWFObject effect1;
        public UILWFObject effect2;
        public UILWFObject effect3;
    }
}
