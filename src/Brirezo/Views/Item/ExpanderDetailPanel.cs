/*
 * Fills an expander detail card from a JsonDictionary and forwards its sell button to SellEvent.
 * SetItem hides the layout on null, otherwise writes name, cost, capacity and price and calls
 * SetProperties. SetProperties destroys the previous call's rows and rebuilds stat rows and
 * ability rows from prefabs. Only nonzero stats get a row, and the empty marker shows when the
 * shown stat values sum to zero and there are no abilities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.Helpers;

namespace Brirezo.Views.Item
{
    public class ExpanderDetailPanel : DetailPanel
    {
        public GameObject ExpanderProperty;
        public GameObject ExpanderProperty2;
        public GameObject ExpanderAbility;

        public GameObject layout;
        public GameObject empty;
        public ImageLazyLoader icon;
        public UnityEngine.UI.Text name;
        public UnityEngine.UI.Text usedCost;
        public UnityEngine.UI.Text capacity;
        public GameObject extended;
        public GameObject properties;
        public GameObject abilityArea;
        public GameObject abilities;
        public Brirezo.Components.UI.NumericText price;
        public UnityEngine.UI.Button sellButton;
        List<GameObject> _properties = new List<GameObject>();
        List<GameObject> _abilities = new List<GameObject>();

        public event Action SellEvent;

        private void Awake()
        {
            layout.SetActive(false);

            sellButton.onClick.AddListener(OnClickSell);
        }
        void OnClickSell()
        {
            if (SellEvent != null)
            {
                SellEvent();
            }
        }

        /// <summary>
        /// icon_id, expander_name, used_cost, capacity, is_extended, sale_price and, in
        /// SetProperties, specials are read without key checks, so each must be present.
        /// </summary>
        public override void SetItem(JsonDictionary expander)
        {
            if (expander == null)
            {
                layout.SetActive(false);
                return;
            }
            layout.SetActive(true);
            
            icon.Load(ImageHelper.GetExpanderIconPath((int)expander["icon_id"]));
            name.text       = (string)expander["expander_name"];
            usedCost.text   = (string)expander["used_cost"];
            capacity.text   = (string)expander["capacity"];
            extended.SetActive((bool)expander["is_extended"]);
            SetProperties(expander);
            price.number = (int)expander["sale_price"];
        }

        void SetProperties(JsonDictionary expander)
        {
            _properties.ForEach(Destroy);
            _properties.Clear();

            _abilities.ForEach(Destroy);
             _abilities.Clear();

            // Running sum of the shown stat values; together with the ability count it decides
            // whether the empty marker is shown.
            int empty_count = 0;

            // First group: the seven combat stats, drawn with ExpanderProperty.
            var SelectedPropertieList= new List<string>(){ // Attack,Defense,STRENGTHのような配列を先に作っておく
                "attack","defence","mattack","mdefence","accuracy","evasion","critical"
            } ;

            foreach(var propertie in SelectedPropertieList)
            {
                GameObject obj = null;
                if (!expander.ContainsKey(propertie) || (int)expander[propertie] == 0)
                {
                    //空の場合
                    //空の場合も、余白を作らない様、リストの中身を消す
                    continue;
                }
                // Example: attack 5, defence 0 and no other keys give one row captioned attack
                // with value +5, and empty_count becomes 5.
                obj = Instantiate(this.ExpanderProperty);

                obj.transform.SetParent(properties.transform, false);
                var panel = obj.GetComponent<ExpanderProperty>();
                panel.caption = propertie;
                panel.value   = "+" + (string)expander[propertie].ToString();
                _properties.Add(obj);
                empty_count+= int.Parse((string)expander[propertie]);
            }

            //次に２パターン目も
            SelectedPropertieList= new List<string>(){ // Attack,Defense,STRENGTHのような配列を先に作っておく
                "max_hp","str","inte","vit","dex","agi","pie","luk"
            } ;
            foreach(var propertie in SelectedPropertieList)
            {
                GameObject obj = null;
                if (!expander.ContainsKey(propertie) || (int)expander[propertie] == 0)
                {
                    //空の場合
                    //空の場合も、余白を作らない様、リストの中身を消す
                    continue;
                }
                // Second-group rows use ExpanderProperty2, which must also carry an
                // ExpanderProperty component for the same GetComponent call.
                obj = Instantiate(ExpanderProperty2);

                obj.transform.SetParent(properties.transform, false);
                var panel = obj.GetComponent<ExpanderProperty>();
                panel.caption = propertie;
                panel.value   = "+" + (string)expander[propertie].ToString();
                _properties.Add(obj);
                empty_count+= int.Parse((string)expander[propertie]);
            }

            abilityArea.SetActive (false);
            // Each specials entry becomes an ability row, drawn as icons when mounted is 1 and as
            // text otherwise; the area is turned on with the first row.
            var abDatas = (JsonCollection)expander["specials"];
            foreach(JsonDictionary abData in abDatas){
                GameObject obj = null;
                obj = Instantiate(this.ExpanderAbility) ;
                obj.transform.SetParent(abilities.transform, false);
                var panel = obj.GetComponent<EquipmentAbility>();
                if( expander.ContainsKey("mounted") && int.Parse((string)expander["mounted"]) == 1 ){
                    panel.SetItem(abData,"icon");
                }else {
                    panel.SetItem(abData,"text");
                }
                _abilities.Add(obj);
                abilityArea.SetActive (true);
            }

            //ここで、empty_countが0なら、［　－　－　－　－　－　－　－　－　］という表記を追加
            empty.SetActive(empty_count==0 && abDatas.Count == 0);

        }
    }
}
