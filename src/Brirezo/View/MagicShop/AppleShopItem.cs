/*
 * A single shop entry in the Apple shop that displays one purchasable item and reports clicks on
 * its order button. The owner fills it with SetItem, which stores the item and its index and sets
 * the name, price and icon. Start then wires the button, so a click raises OrderEvent with the
 * values stored by the most recent SetItem call.
 */
using Brirezo.Core;
using Brirezo.Components.UI;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;
using Or.Serialization;


namespace Brirezo.View.MagicShop {
  public class AppleShopItem : MonoBehaviour {
    #region Events
    /// <summary>
    /// Raised with the item dictionary and the index from the last SetItem call; the one-argument
    /// overload sets that index to -1.
    /// </summary>
    public event System.Action<JsonDictionary, int> OrderEvent;
    #endregion

    #region UIElements
    public Text goodsName;
    public Text price;
    public UnityEngine.UI.Image background;
    public Button orderButton;
    public ImageSelector goodsIcon;
    #endregion

    #region Data
    private JsonDictionary _item;
    /// <summary>
    /// Replaced on every SetItem call and may become null, in which case the price is read from the
    /// item itself.
    /// </summary>
    private Dictionary<string, string> _platformItem = new Dictionary<string, string>();

    private int m_index;
    #endregion

    /// <summary>
    /// Initialize
    /// </summary>
    void Start() {
      orderButton.onClick.AddListener(OnClickOrder);  
    }

    /// <summary>
    /// Handler while order button click
    /// </summary>
    private void OnClickOrder() {
      // Without a subscriber a click does nothing.
      if (OrderEvent != null) {
        OrderEvent(_item, m_index);
      }
    }

    /// <summary>
    /// Set serveral information from platform
    /// </summary>
    /// <param name="item">item data in JsonDictionary type</param>
    /// <param name="platformItem">item from apple or google</param>
    public void SetItem(JsonDictionary item, Dictionary<string, string> platformItem, int index) {
      _platformItem = platformItem; 
      
      goodsName.text = (string)item["name"];
      // With no platform data the item's own price is formatted, so a price of 120 shows as
      // "¥120"; otherwise the platform's "price" string is shown as given.
      price.text = (_platformItem == null) ? string.Format("¥{0}", item["price"]) : _platformItem["price"];

      _item = item;
      m_index = index;

      string icon = string.Empty;

      Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
      // The base icon key depends on the configured platform; any other platform leaves the key
      // empty.
      switch( engine.config.general.SERVICE_PLATFORM ) {
        case Brirezo.Types.ServicePlatform.APPSTORE :
          icon = "jobstone";
          break;

        case Brirezo.Types.ServicePlatform.TORVATRA :
          icon = "stone";
          break;

        case Brirezo.Types.ServicePlatform.GOOGLEPLAY:
          icon = "roidstone";
          break;
      }

      // Bonus items get a suffix, so GOOGLEPLAY with bonus_quantity 5 gives "roidstone_withstone".
      if ((int)_item["bonus_quantity"] > 0) {
        icon += "_withstone";
      }

      goodsIcon.selectedKey = icon;
    }

    /// <summary>
    /// Set serveral information from platform
    /// </summary>
    /// <param name="item">item data in JsonDictionary type</param>
    public void SetItem(JsonDictionary item)
    {
        SetItem(item, null, -1);
    }
  }
}
