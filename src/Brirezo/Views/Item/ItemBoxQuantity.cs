/*
 * Shows how many items of one box kind the user holds against that box's capacity, with a caption
 * for the kind. Setting type picks and shows the caption and toggles the count area. Start hides
 * the caption and count area and fetches the user status from the DI container. Each Update then
 * copies the matching current and maximum counts from that status into the two numeric texts, once
 * both a type and a status are present.
 */
using DI = Or.DI;
namespace Brirezo.Views.Item
{
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using Or.DI;
  using Brirezo.Core;
  using Brirezo.Components.UI;
  using Brirezo.Models;
  using Brirezo.Services;

  public class ItemBoxQuantity : MonoBehaviour
  {
    /// <summary>
    /// Maps each type key to its caption. The type setter indexes this table directly, so a key
    /// missing here throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string> ITEM_BOX_CAPTIONS = new Dictionary<string, string>()
    {
      {"weapon", "武器"},
      {"armor", "防具"},
      {"accessory", "アクセサリ"},
      {"hengen", "変幻の鏡"},
      {"material", "素材"},
      {"supply", "備品"},
      {"expander", "輝章"},
      {"rune", "強化石"},
    };

    public Text caption = null;
    public GameObject quantityArea;
    public NumericText quantity;
    public NumericText maxQuantity;

    private string _type = string.Empty;
    public string type
    {
      get { return _type; }

      set
      {
        _type = value;
        caption.text = ITEM_BOX_CAPTIONS[value];
        caption.gameObject.SetActive(true);
        // The supply box shows no counts. Its key also has no case in either getter below, so both
        // return 0 for it.
        quantityArea.SetActive(value != "supply");
      }
    }

    private UserStatus _status = null;

    private void Start()
    {
      caption.gameObject.SetActive(false);
      quantityArea.gameObject.SetActive(false);

      _status = DI.Container.Get<UserService>().status;
    }

    private void Update()
    {
      // Does nothing until both are set. An empty _type means the type setter has not run yet.
      if (!string.IsNullOrEmpty(_type) && _status != null)
      {
        quantity.number = GetQuantity();
        maxQuantity.number = GetMaxQuantity();
      }
    }

    private int GetQuantity()
    {
      switch (_type)
      {
        case "weapon":    return _status.weaponCount;
        case "armor":     return _status.armorCount;
        case "accessory": return _status.accessoryCount;
        case "hengen":    return _status.costumeCount;
        case "material":  return _status.itemCount;
        case "expander":  return _status.expanderCount;
        case "rune":      return _status.runeCount;
      }
      return 0;
    }

    private int GetMaxQuantity()
    {
      switch (_type)
      {
        case "weapon":    return _status.maxWeaponCount;
        case "armor":     return _status.maxArmorCount;
        case "accessory": return _status.maxAccessoryCount;
        case "hengen":    return _status.maxCostumeCount;
        case "material":  return _status.maxItemCount;
        case "expander":  return _status.maxExpanderCount;
        case "rune":      return _status.maxRuneCount;
      }
      return 0;
    }
  }
}
