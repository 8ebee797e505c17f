/*
 * Holds the scene references that the shipment popup action fills and toggles. These are a quest
 * list pane with drink and food counts and a row template, and a detail pane with texts, icons, a
 * countdown and two prize list layouts. The action switches between the panes through QuestListUI
 * and DetailUI.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class Event17053101ShipmentPopupView : Brirezo.Core.View
    {

        public PopupHeader header;    //ヘッダ

        public GameObject QuestListItem;
        public GameObject DatailListItem;
        public GameObject SpecialDatailListItem;



        //QuestList
        public GameObject QuestListUI;

        public Text txt_drink;
        public Text txt_bread;
        public Transform QuestListContentRoot;
        public Text txt_rare_end;



        public Brirezo.Helpers.ImageLazyLoader charaIcon;
        /// <summary>
        /// The detail pane indexes these slots 0 to 2, one for each rare drop in order.
        /// </summary>
        public Brirezo.Helpers.ImageLazyLoader[] ItemIcons;


        //Datail
        public GameObject DetailUI;

        public Text txt_name;
        public Text txt_shipment_drink_count;

        public NumericText txt_money;
        public NumericText txt_needdrink;
        public NumericText txt_needbread;





        public Text txt_description;


        public GameObject NormalUIroot;
        public Transform NormalUIContentRoot;
        public GameObject SpecialUIroot;
        public Transform SpecialUIContentRoot;


        public Text txt_minCount;
        public Text txt_SpecialPrizeCaution;


    }
}
