/*
 * Holds the event top screen's inspector references: the header, artwork images filled from cached
 * or bundled sprites, the owned event item count, navigation buttons, badge objects, and two
 * animation players initialised on load.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Or.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using UnityEngine;

namespace Brirezo.Views
{
  public class Event17113001View : Brirezo.Core.View
  {
    #region public fields

    public PopupHeader Header;

    /// <summary>
    /// Except for CopylightImage, each image field here must be assigned before the action flags
    /// its sprite cache as complete.
    /// </summary>
    public UnityEngine.UI.Image TitleImage;
    public UnityEngine.UI.Image TopImage;
    public UnityEngine.UI.Image QuestImage;
    public UnityEngine.UI.Image ShopImage;
    public UnityEngine.UI.Image QuestButtonImage;
    public UnityEngine.UI.Image ShopButtonImage;
    public UnityEngine.UI.Image GachaButtonImage;
    public UnityEngine.UI.Image CopylightImage;

    // 所持アイテム数
    public Text EventItem;

    public Button HowToButton;
    public Button GachaButton;
    public Button ShopButton;
    public Button QuestButton;
    public Button MissionButton;
    public GameObject ShopNew;
    public GameObject Exclamation;

    public ResourceIndicator resource;

    public LWFPX lwf_Bg;
    public LWFPX lwf_Bg_add;
    #endregion
  }
}
