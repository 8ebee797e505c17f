/*
 * Scene fields for the magic purchase confirm popup: item details, the needed and owned counts,
 * and the purchase and poor panels with the order and shop buttons that SetItem toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class FirstAnniversaryOrderMagicConfirmView : Brirezo.Core.View
  {
    public Brirezo.Components.PopupHeader header;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public Brirezo.Components.UI.ImageSelector typeIcon;
    public Text itemName;
    public Text itemCount;
    public Text detailText;
    public Text poorNeedMagicCount;
    public Text poorHaveMagicCount;
    public Text purchaseNeedMagicCount;
    public GameObject purchase;
    public GameObject poor;
    public Button orderButton;
    public Button spBuyButton;
  }
}
