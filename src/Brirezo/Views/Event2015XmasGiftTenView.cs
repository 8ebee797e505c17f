/*
 * Parallel arrays: the same index in items, itemNames and itemCounts makes up one gift row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event2015XmasGiftTenView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public Text[] itemNames;
        public Text[] itemCounts;
        public GameObject[] items;
        public Button button;
    }
}
