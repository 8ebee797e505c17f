/*
 * Holds the scene references that LargeBossShopOrderBattleCoinConfirmAction fills: the item
 * details, the total price, and the purchase and not-enough panels, where poor_price shows the
 * total needed and poor_currentPrice the coins held.
 */
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Components.UI;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;

namespace Brirezo.Views {
  public class LargeBossShopOrderBattleCoinConfirmView : Brirezo.Core.View {
    public Button cancelButton;
    public Text itemName;
    public NumericText quantity;
    public ImageSelector category;
    public Brirezo.Helpers.ImageLazyLoader itemIcon;
    public Text description;
    public Button orderButton;
    public NumericText price;
    public GameObject purchase;
    public GameObject poor;
    public NumericText poor_price;
    public NumericText poor_currentPrice;
  }
}
