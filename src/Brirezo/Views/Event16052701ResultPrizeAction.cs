/*
 * Result screen for floor prizes. It reads exp and five resource amounts from the "prize" entry of
 * resultJson and builds one icon per entry in "boxes". OnViewLoad reuses PrizeIcon children
 * already under content and instantiates more from the prefab when there are more boxes than
 * icons. OnViewAdd counts up exp, then money, then the four materials together. m_animated turns
 * true when all four material counters finish, or when next skips them, and after that next raises
 * ClickNextButtonEvent. Tapping an icon toggles its selection and the info popup.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Brirezo;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Commands;
using UniRx;
using Brirezo.Components.BattleResult;
using Or.Serialization;

namespace Brirezo.Views
{
	public class Event16052701ResultPrizeAction : Brirezo.Core.Action<Event16052701ResultPrizeView>
	{
		//-------------------------------------------------------------
		// ActionArgs
		//-------------------------------------------------------------
		public class Args : Brirezo.Core.ActionArgs
		{
			public readonly JsonDictionary resultJson;
			public int floorCount;

			public Args (JsonDictionary resultJson, int floorCount)
			{
				this.resultJson = resultJson;
				this.floorCount = floorCount;
			}
		}

		/// <summary>
		/// The empty default handler lets the event be raised with no subscribers.
		/// </summary>
		public event System.Action ClickNextButtonEvent = () => {};
		PrizeIcon m_selectedIcon;
		bool m_animated = false;
		int m_exp;
		int m_money;
		int m_food;
		int m_wood;
		int m_stone;
		int m_iron;
		JsonDictionary m_deckJson;
		Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			Args args = eventData.args as Args;
			m_args = args;

			view.txt_FloorCount.text = m_args.floorCount.ToString();
			view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());
			view.infoPopupUI.Hide();

			// Without "prize" every amount stays 0; without "resource" only exp is set.
			if (m_args.resultJson.ContainsKey("prize"))
			{
				var prizeJson = (JsonDictionary)m_args.resultJson["prize"];
				m_exp = (int)prizeJson["exp"];
				if (prizeJson.ContainsKey("resource"))
				{
					var resourceJson = (JsonDictionary)prizeJson["resource"];
					m_money = (int)resourceJson["money"];
					m_food = (int)resourceJson["food"];
					m_wood = (int)resourceJson["wood"];
					m_stone = (int)resourceJson["stone"];
					m_iron = (int)resourceJson["iron"];
				}
			}

			// 報酬アイコン生成
			var icons = view.content.GetComponentsInChildren<PrizeIcon>();
			// Every existing icon is deactivated before boxes are assigned, so icons beyond the
			// boxes count stay deactivated here.
			Array.ForEach(icons, icon => icon.Deactivate());
			if (m_args.resultJson.ContainsKey("boxes"))
			{
				var itemsJson = (JsonCollection)m_args.resultJson["boxes"];
				for (int i = 0; i < itemsJson.Count; i++)
				{
					PrizeIcon icon;
					if (i >= icons.Length)
					{
						icon = UnityEngine.Object.Instantiate(view.prizeIconPrefab);
						icon.transform.SetParent(view.content.transform);
						icon.Deactivate();
					}
					else
					{
						icon = icons[i];
					}
					icon.Initialize(new Prize((JsonDictionary)itemsJson[i]));
					icon.ClickIconEvent += OnClickItemIcon;
				}
			}

			yield break;
		}

		void OnViewAdd()
		{
			view.valueExpUI.Play(
				0, m_exp, 1.0f,
				() =>
				{
					view.valueMoneyUI.Play(
						0, m_money, 1.0f,
						() =>
						{
							// Each of the four callbacks decrements this shared counter, passing
							// 3, 2, 1 and 0 in finish order, so only the last one to finish marks
							// the animation done.
							var remain = 4;
							view.valueFoodUI.Play(0, m_food, 1.0f, () => OnCountUp(--remain));
							view.valueWoodUI.Play(0, m_wood, 1.0f, () => OnCountUp(--remain));
							view.valueStoneUI.Play(0, m_stone, 1.0f, () => OnCountUp(--remain));
							view.valueIronUI.Play(0, m_iron, 1.0f, () => OnCountUp(--remain));
						}
					);
				}
			);
		}

		void OnClickNextButton()
		{
			if (m_animated)
			{
				ClickNextButtonEvent();
			}
			else
			{
				view.valueExpUI.Skip();
				view.valueMoneyUI.Skip();
				view.valueFoodUI.Skip();
				view.valueWoodUI.Skip();
				view.valueStoneUI.Skip();
				view.valueIronUI.Skip();
				m_animated = true;
			}
		}

		void OnCountUp(int remain)
		{
			if (remain == 0)
			{
				m_animated = true;
			}
		}

		void OnClickItemIcon(PrizeIcon icon)
		{
			// Tapping the selected icon again deselects it and hides the popup; any other tap
			// clears all selections first, so at most one icon is selected.
			var sameIcon = (icon == m_selectedIcon);
			if (sameIcon)
			{
				icon.Unselect();
				view.infoPopupUI.Hide();
				m_selectedIcon = null;
			}
			else
			{
				var icons = view.content.GetComponentsInChildren<PrizeIcon>();
				Array.ForEach(icons, i => i.Unselect());
				icon.Select();
				Prize prize = icon.model;
				view.infoPopupUI.Show(icon.transform, prize.category, prize.prizeName);
				m_selectedIcon = icon;
			}
		}
	}
}
