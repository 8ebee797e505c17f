/*
 * Holds the label and button of one pager entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class CollectionPageButton : MonoBehaviour
    {
        public NumericText pageNumber;
        public Button button;
    }
}
