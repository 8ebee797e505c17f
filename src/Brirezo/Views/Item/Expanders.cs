/*
 * Holds the slot indicator images that EquipmentDetailPanel.SetExpanders shows and marks select or
 * unselect.
 */
using UnityEngine;
using Or.UI;

namespace Brirezo.Views.Item
{
    public class Expanders : MonoBehaviour
    {
        public StateImage[] expanders;
    }
}
