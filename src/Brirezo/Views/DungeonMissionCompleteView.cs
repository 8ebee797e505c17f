/*
 * Holds the references DungeonMissionCompleteAction fills in: one star image and text per mission,
 * the star sprites, the prize icon and its info popup, the captions and the completion effect.
 */
using Brirezo.Components;
using Brirezo.Core;


using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Views
{
	public class DungeonMissionCompleteView : Brirezo.Core.View
	{
		public Button NextButton = null;

		public Brirezo.Components.BattleResult.PrizeIcon icon = null;
		public Image[] CurrentMissionStar = null;
		public Text[] CurrentMissionText = null;

		/// <summary>
		/// Index 0 is the dark star and index 1 the light star, matching the action's enum.
		/// </summary>
		public Sprite[] starIconsSprites = null;

		public GameObject NoItem = null;
		public GameObject lightUI = null;

		public Brirezo.Components.BattleResult.InfoPopup infoPopupUI = null;
		public LWFPX completeEffectLWF = null;
		public GameObject captionItemGet;
		public GameObject captionItemInfo;
	}
}
