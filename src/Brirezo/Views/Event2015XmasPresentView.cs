/*
 * Holds the references the Christmas present popup action fills: a single-entry layout (icon, type
 * selector, One root) and a Multiple root that receives rows built from itemPrefab.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015XmasPresentView : Brirezo.Core.View
    {
        public PopupHeader header;

        //1つ要素用
        public ImageLazyLoader itemIcon;
        public ImageSelector typeIcon;
        public GameObject One;

        //複数要素用
        public GameObject Multiple;
        /// <summary>
        /// itemPrefab must carry an ItemText component, because the action reads it right after
        /// instantiating.
        /// </summary>
        public GameObject itemPrefab;

        //共通ボタン
        public Text itemName;
        public Text itemCount;
        public Button button;
    }
}
