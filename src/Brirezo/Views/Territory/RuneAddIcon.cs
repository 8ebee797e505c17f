/*
 * Toggles a rune slot's add button and its selection highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using Or.Serialization;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Services;

namespace Brirezo.Views.Territory {
    public class RuneAddIcon : MonoBehaviour
    {
        public Button addButton;

        public GameObject active;

        /// <summary>
        /// The add button is shown only when isFirst is true.
        /// </summary>
        public void Initialize(bool isFirst)
        {
            this.addButton.gameObject.SetActive(isFirst);
        }

        /// <summary>
        /// Select and UnSelect only switch the highlight object; this class keeps no selection
        /// state of its own.
        /// </summary>
        public void Select()
        {
            this.active.gameObject.SetActive(true);
        }

        public void UnSelect()
        {
            this.active.gameObject.SetActive(false);
        }
    }
}
