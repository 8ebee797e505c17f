// @file DungeonMissionCompleteAction.cs
// @brief ダンジョン報酬確認

using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;

using System;
using System.Collections;
using Or.Serialization;
using DG.Tweening;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// Shows the result of a floor's missions as lit or dark stars and the floor prize. It removes
	/// itself when Next is pressed.
	/// </summary>
	public class DungeonMissionCompleteAction : Brirezo.Core.Action<DungeonMissionCompleteView>
	{
		public class Args : ActionArgs
		{
			/// <summary>
			/// One flag per mission star, in display order.
			/// </summary>
			public bool[] isMissions;
			/// <summary>
			/// Null means the floor has no prize, which Init shows as the NoItem state.
			/// </summary>
			public JsonDictionary prizeJson;

			public Args(bool[] _isMissions, JsonDictionary _prizeJson)
			{
				this.isMissions = _isMissions;
				this.prizeJson = _prizeJson;
			}
		}

		enum starIconsSpriteParams
		{
			DARK = 0,
			LIGHT
		}

		private Args m_args;
		private Components.BattleResult.PrizeIcon m_selectedIcon = null;
		
		/// <summary>
		/// Hides the info popup and the highlight before Init runs, so the screen opens with
		/// nothing selected.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = (Args)eventData.args;
			view.infoPopupUI.Hide();
			view.lightUI.SetActive(false);
			Init(m_args.isMissions, m_args.prizeJson);

			view.NextButton.onClick.AddListener(this.OnClickNextButton);
			yield break;
		}

		public void OnClickNextButton()
		{
			this.RemoveSelf();
		}

		/// <summary>
		/// Indexes the view's star and text arrays from 0, so each must be at least as long as
		/// isMissions. An attained mission gets the light sprite and yellow text (1,1,0), others
		/// the dark sprite and white text. With a prize, fewer than three attained stars greys the
		/// icon to 0.5; three or more shows the get caption and plays the effect. For example,
		/// [true,true,false] counts 2 stars and so gives a greyed icon.
		/// </summary>
		public void Init(bool[] isMissions, JsonDictionary prizeJson)
		{
			int dayCnt = 0;
			int starCnt = 0;
			foreach (bool mission in isMissions)
			{
				if (mission)
				{
					view.CurrentMissionStar[dayCnt].sprite = view.starIconsSprites[(int)starIconsSpriteParams.LIGHT];
					view.CurrentMissionText[dayCnt].color = new Color(1.0f, 1.0f, 0, 1);
					starCnt++;
				}
				else
				{
					view.CurrentMissionStar[dayCnt].sprite = view.starIconsSprites[(int)starIconsSpriteParams.DARK];
					view.CurrentMissionText[dayCnt].color = new Color(1.0f, 1.0f, 1.0f, 1);
				}

				dayCnt++;
			}

			
			if (prizeJson == null)
			{
				view.captionItemInfo.SetActive(true);
				view.icon.gameObject.SetActive(false);
				view.NoItem.SetActive(true);
            }
			else
			{
				view.icon.Initialize(new Prize(prizeJson));
				view.icon.ClickIconEvent += this.OnClickItemIcon;
				if (starCnt < 3)
				{
					view.NoItem.SetActive(false);
					view.captionItemInfo.SetActive(true);
					view.icon.imageUI.color = new Color(0.5f, 0.5f, 0.5f, 1);
				}
				else
				{					
					view.NoItem.SetActive(false);
					view.captionItemGet.SetActive(true);
					view.completeEffectLWF.Init();
					view.completeEffectLWF.PlayStopInit(string.Empty);
				}

			}
		   
		}

		/// <summary>
		/// Tapping the same icon again hides the highlight and the popup. A different icon opens
		/// the popup at its transform with the prize category and name.
		/// </summary>
		private void OnClickItemIcon(Components.BattleResult.PrizeIcon icon)
		{
			bool isSame = (icon == m_selectedIcon);
			if (isSame)
			{
				view.lightUI.SetActive(false);
				view.infoPopupUI.Hide();
				m_selectedIcon = null;
			}
			else
			{
				view.lightUI.SetActive(true);
				Prize prize = icon.model;
				view.infoPopupUI.Show(icon.transform, prize.category, prize.prizeName);
				m_selectedIcon = icon;
			}
		}
	}

}
