/*
 * Declares the widget references of the boss gate screen and contains no methods, so all behaviour
 * of these controls is defined by the code that reads them. The fields fall into groups: enter,
 * back and menu buttons; key count, boss level and minimum round texts; gate level images with a
 * sprite array; equipment and item list windows with their content roots, buttons and selection
 * effects; ranking and how-to buttons; fixed on and off controls; and type icon objects.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Types;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

using System.Linq.Expressions;
using Brirezo.Models;
using Brirezo.Components;
using Or.Events;
using Or.DI;
using UniRx;



namespace Brirezo.Views
{
    public class LargeBossGateView : Brirezo.Core.View
    {
        public Button ButtonEnter;
        public Button BackButton;
        public Button MenuButton;

        public Text text_KeyCount;
        public Text text_BossLV;
        public Text text_minRound;

        public Image[] textImage_GateLvs;

        public Sprite[] GateLvSprites;

        public Button ItemChange;
        public Button ItemRemove;

        public Button ListChangeButton;
        public GameObject ListChangeText_Equipment;
        public GameObject ListChangeText_Item;

        public GameObject ListWindowEquipment;
        public GameObject ListWindowItem;

        public GameObject ListItemObj;
        public GameObject ItemsContentRoot;
        public Button[] InnerItemButtons;
        public GameObject[] InnerItemButtonSelectedEFs;

        public GameObject[] SetItemObjs;
        public GameObject SetEquipmentItemObj;
        public GameObject EquipmentsContentRoot;

        public Button InnerButton;
        public GameObject InnerButtonSelectedEF;

        public Button Ranking;
        public Button HowTo;

        public Image Fixed_Off;
        public Button Fixed_On;

        public GameObject TopWindow;

        public equipmentParams eqp;

        public Brirezo.Helpers.ImageLazyLoader TypeIcon;
        public GameObject TypeIconObj;
        public GameObject TypeIconNoneObj;
    }
}
