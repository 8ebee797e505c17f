/*
 * Holds scene references for a return screen with two layouts: a group showing an item together
 * with a second requirement with platform icons, and a plain item group. Each has name, icon,
 * needed, carried and break-count labels, plus a caution label. It has no logic; other code fills
 * and toggles these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class Event16102801WomenAllReturnView : Brirezo.Core.View
    {
        public PopupHeader header;
        public Button returnButton;
        /// <summary>
        /// Fields prefixed ssAndItem belong to the combined layout's root and child objects.
        /// </summary>
        public GameObject ssAndItem;
        public GameObject item;
        public GameObject ssAndItemNeed;
        public GameObject ssAndItemCarry;
        public Text ssAndItemBreakCount;
        public ImageLazyLoader ssAndItemicon;
        public Text ssAndItemName;
        public Text ssAndItemNeedCount;
        public Text ssAndItemCarryCount;
        public GameObject ssAndSsAndroidIcon;
        public GameObject ssAndSsIosIcon;
        public Text ssAndItemSSNeedCount;
        public Text ssAndItemSSCarryCount;
        public Text ssAndItemSSName;

        /// <summary>
        /// The item-prefixed fields belong to the single-item layout under item.
        /// </summary>
        public Text itemBreakCount;
        public Text itemName;
        public ImageLazyLoader itemIcon;
        public Text itemNeedCount;
        public Text itemCarryCount;

        public Text caution;

    }
}
