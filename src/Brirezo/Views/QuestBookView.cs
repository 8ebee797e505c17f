/*
 * Holds inspector-assigned references for the quest book screen: part, chapter and stage areas
 * with their arrows and content roots, a detail modal, action buttons and three tab toggles.
 * Beyond the tab accessors it defines no behavior of its own.
 */
using UnityEngine;
using Brirezo.Views;
using Brirezo.Components;
using Brirezo.Models;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Queries;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Helpers;
namespace Brirezo.Views
{
    public class QuestBookView : Core.View
    {
        /// <summary>
        /// The enum values double as indexes into tabButtons, so their order must match the order
        /// of the toggles.
        /// </summary>
        public enum TabTypes
        {
            MAIN, CHARA, EVENT
        }

        public PopupHeader header;

        public GameObject partPrefab;
        public GameObject prefab;
        public GameObject charaPrefab;

        public GameObject partArea;
        public GameObject chapterArea;
        public GameObject stageArea;

        public GameObject partArrows;
        public GameObject chapterArrows;
        public GameObject stageArrows;

        public GameObject partContents;
        public GameObject chapterContents;
        public GameObject stageContents;

        public GameObject modalObject;
        public Text questDetail;

        public Button catalogButton;
        public Button backButton;
        public Button readButton;
        public Button openButton;

        public Toggle[] tabButtons;

        public Toggle mainButton
        {
            get
            {
                // Requires tabButtons to hold at least three toggles ordered MAIN, CHARA, EVENT; a
                // shorter array throws IndexOutOfRangeException here.
                return tabButtons[(int)TabTypes.MAIN];
            }
        }
        public Toggle charaButton
        {
            get
            {
                return tabButtons[(int)TabTypes.CHARA];
            }
        }
        public Toggle eventButton
        {
            get
            {
                return tabButtons[(int)TabTypes.EVENT];
            }
        }



    }
}
