using Brirezo.Views.Item;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// Holds the scene references ItemAccessorySortFilterAction reads and wires up on load.
    /// </summary>
    public class ItemAccessorySortFilterView : Brirezo.Core.View
    {
        /// <summary>View close button</summary>
        public Button closeButton;
        /// <summary>Accept button</summary>
        public Button acceptButton;
        /// <summary>View sort select panel</summary>
        public SortSelectPanel sortSelectPanel;
        /// <summary>View job filter select panel</summary>
        public JobFilterSelectPanel jobFilterSelectPanel;
        /// <summary>Equip filter select panel</summary>
        public EquipFilterSelectPanel equipFilterSelectPanel;
        /// <summary>
        /// Divider shown and hidden together with equipFilterSelectPanel, only when an equip type
        /// is passed in.
        /// </summary>
        public GameObject separator;
    }
}
