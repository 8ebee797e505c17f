/*
 * Scene fields for the Valentine main screen: two LWF players for the kettle, header, LongPress
 * and Choco components, product and supply level texts, a bar image selector, and buttons for max,
 * how-to, trade, quest and territory.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event2016ValentineView : Brirezo.Core.View
  {
    public Or.UI.LWFPlayer kettleMovePlayer;
    public Or.UI.LWFPlayer kettleStopPlayer;
    public Brirezo.Components.PopupHeader header;
    public Brirezo.Views.Event2016Valentine.LongPress press;
    public Brirezo.Views.Event2016Valentine.Choco choco;
    public Text productLevel;
    public Text supplyLevel;
    public Button maxButton;
    public Button howtoButton;
    public Button tradeButton;
    public Button questButton;
    public Button territoryButton;
    public Brirezo.Components.UI.ImageSelector barImage;
  }
}
