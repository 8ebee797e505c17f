/*
 * Holds the battlefield top page's scene references. Area buttons are serialized as key/value
 * pairs because Unity does not serialize Dictionary, and they are exposed as a lookup keyed by
 * area id.
 */
namespace Brirezo.Views
{
    using System;
    using System.Collections.Generic;
    using Brirezo.Core;
    using Brirezo.Helpers;
    using Brirezo.Components;
    using Brirezo.Components.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using Brirezo.Views.BattlefieldTop;
	using Or.UI;

    public class BattlefieldTopView : View
    {
        public Button homeButton;
        public AreaButtonKeyValuePair[] areaButtons;
        public Unit unit;
        public GameObject map;
        public GameObject areas;
        private Dictionary<String, BattlefieldAreaButton> _areaButtonsMap;

        [Serializable]
        public class AreaButtonKeyValuePair
        {
            public String key;
            public BattlefieldAreaButton value;
        }

        /// <summary>
        /// Built on first access from areaButtons, so later changes to the array are not seen. A
        /// duplicate key throws during the build.
        /// </summary>
        public Dictionary<String, BattlefieldAreaButton> areaButtonsMap {
            get {
                if (_areaButtonsMap == null) {
                    _areaButtonsMap = new Dictionary<string, BattlefieldAreaButton>();
                    foreach (AreaButtonKeyValuePair areaButton in areaButtons) {
                        _areaButtonsMap.Add(areaButton.key, areaButton.value);
                    }
                }
                return _areaButtonsMap;
            }
        }

        /// <summary>
        /// Map and areas start hidden, and BattlefieldTopAction.OnViewAdd reveals and animates
        /// them.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            areas.SetActive(false);
            map.SetActive(false);
        }
    }
}
