/*
 * Shows one anniversary lineup entry in a slot and keeps its dictionary in itemInfo, which the top
 * screen later passes to the order confirm popup. Initialize reads type, name, price.magic,
 * image_id and description. The cost shows as x followed by the number, so a magic price of 30
 * reads x30.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;

namespace Brirezo.Views.FirstAnniversary
{
  public class FirstAnniversaryItem : UnityEngine.MonoBehaviour
  {
    public ImageSelector typeIcon;
    public Text itemName;
    public Text magicCount;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public Text itemDetail;
    public Text omake;
    public Button orderButton;
    public Or.Serialization.JsonDictionary itemInfo { get; private set; }

    public void Initialize(Or.Serialization.JsonDictionary itemInfo)
    {
      this.itemInfo = itemInfo;

      typeIcon.selectedKey = this.itemInfo["type"].ToString();
      itemName.text = (string)this.itemInfo["name"];
      magicCount.text = "x" + this.itemInfo["price"]["magic"].ToString();
      itemIcon.Load(ImageHelper.GetItemShopIconPath((int)this.itemInfo["image_id"]));
      itemDetail.text = (string)this.itemInfo["description"];
    }
  }
}
