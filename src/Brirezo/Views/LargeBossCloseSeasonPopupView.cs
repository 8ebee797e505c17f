/*
 * Scene references for the season-close popup: a confirm button, a lazily loaded icon, and level
 * and name labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Views;

namespace Brirezo.Views
{
  public class LargeBossCloseSeasonPopupView : Brirezo.Core.View {
    public Button ConfirmButton;
    public ImageLazyLoader ItemIcon;
    public Text text_ItemLv;
    public Text text_ItemName;
	}
}
