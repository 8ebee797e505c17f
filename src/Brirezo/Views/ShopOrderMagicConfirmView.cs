/*
 * Scene references for the magic confirmation: item details, the purchase panel with its cost, and
 * the poor panel with the cost and the user's current magic.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo;
using Brirezo.Helpers;

namespace Brirezo.Views
{
    public class ShopOrderMagicConfirmView : Brirezo.Core.View
    {
        public Button cancelButton;
        public Text itemName;
        public NumericText quantity;
        public ImageSelector category;
        public ImageLazyLoader itemIcon;
        public Text description;
        public Button orderButton;
        public GameObject purchase;
        public NumericText purchase_magic;
        public GameObject poor;
        public NumericText poor_magic;
        public NumericText poor_currentMagic;
    }
}
