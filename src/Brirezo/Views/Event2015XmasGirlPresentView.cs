/*
 * Scene references for the present screen: cardBoxList holds the card icons, and the other fields
 * show the selected card's image, name, job, rank stars and the present count.
 */
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015XmasGirlPresentView : Brirezo.Core.View
    {
        public Views.Event2015Xmas.Event2015XmasCardBoxList cardBoxList;
        public Image charaImg;
        public Button topButton;
        public Button presentButton;
        public Brirezo.Components.UI.NumericText presentCount;
        public Brirezo.Components.UI.ImageSelector jobIcon;
        public Brirezo.Components.UI.ImageSelector[] stars;
        public Text charaName;
    }
}
