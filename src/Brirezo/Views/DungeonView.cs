/*
 * Holds the scene references a dungeon screen needs, as public fields that Unity serializes and
 * fills from the Inspector. Other code reaches the map-select and quest panels, their mode-switch
 * buttons, the map controllers, the report buttons, the magic gauge and the action buttons through
 * this one component. It has no behaviour of its own beyond what Brirezo.Core.View supplies.
 */
using System.Runtime.CompilerServices;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class DungeonView : Brirezo.Core.View
    {
        public PopupHeader header;

        public GameObject ViewRoot;

        public Button UImodeChange_forQuest;

        public Button UImodeChange_forQuest_2;

        public Button UImodeChange_forMapSelect;

        public GameObject UI_MAP_SELECT;

        public GameObject UI_MAP_SELECT_MAP_UI;

        public GameObject UI_MAP_SELECT_AREA_UI;

        public GameObject UI_MAP_SELECT_ALL_UI;

        public GameObject UI_MAP_QUEST;

        /// <summary>
        /// A CanvasGroup, so its alpha can fade the map panels as one group.
        /// </summary>
        public CanvasGroup UI_MAP_FADER;

        public Button UI_FAIRY_BUTTON;

        public Button deckChangeButton;

        public DungeonMapSelect Dungeon_MapSelect;

        public DungeonMapQuest Dungeon_MapQuest;

        public DungeonDetermine Dungeon_Determine;

        public Button LeftReportButton;

        public Button RightReportButton;

        public Button HowtoButton;

        public Button prologueButton;

        public Button btn_atelier;

        public DungeonMapController DungeonMap_Controller;

        public MapImageController MapImage_Controller;

        public ResourceGauge magicUI;

        public Button magicButton;

        public Button giveupButton;
    }
}
