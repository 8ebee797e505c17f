/*
 * Shows the prize part of the result. On load it sets the title, reads exp and fills one prize
 * icon per "boxes" entry, reusing layout icons and instantiating extras from the prefab. When the
 * view is added the exp counter animates up from 0. The next button skips that animation first and
 * raises ClickNextButtonEvent after. Clicking an icon selects it and shows its info popup;
 * clicking it again deselects it and hides the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brirezo.Views {
	
	public class BattlefieldResultPrizeAction : global::Brirezo.Core.Action<BattlefieldResultPrizeView> {
		
		private PrizeIcon m_selectedIcon;
		
		private bool m_animated;
		
		private int m_exp;
		
		/// <summary>
		/// Starts as a no-op so that the next button works with no subscriber.
		/// </summary>
		private System.Action m_clickNextButtonEvent = () => { return; };
		
		public event System.Action ClickNextButtonEvent
		{
			add
			{
				m_clickNextButtonEvent = (System.Action) Delegate.Combine(m_clickNextButtonEvent, value);
			}
			remove
			{
				m_clickNextButtonEvent = (System.Action) Delegate.Remove(m_clickNextButtonEvent, value);
			}
		}
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			
			// Reads the same BattlefieldResultAction.Args that the parent result action passes in.
			var args = (BattlefieldResultAction.Args)eventData.args;
			
			view.resultTitle.Initialize((string)args.resultJson["level_name"]);
			
			view.nextButton.OnClickAsObservable().Subscribe(_ => {
				OnClickNextButton();
			});
			
			view.infoPopupUI.Hide();
			
			m_exp = (int)args.resultJson["exp"];
			
			// Icons already in the layout are reused by index and all start deactivated, so any
			// beyond the box count stay deactivated.
			var icons = view.content.GetComponentsInChildren<PrizeIcon>();
			
			Array.ForEach(icons, icon => {
				icon.Deactivate();
			});
			
			if (args.resultJson.ContainsKey("boxes")) {
				
				var itemsJson = (JsonCollection)args.resultJson["boxes"];
				
				for(var i = 0; i < itemsJson.Count; i++) {
					
					PrizeIcon icon;
					
					// With more boxes than icons, extras are created. For example, 3 icons and 5
					// boxes instantiate new icons for i = 3 and 4.
					if (i >= icons.Length) {
						
						icon = GameObject.Instantiate<PrizeIcon>(view.prizeIconPrefab);
						
						icon.transform.SetParent(view.content.transform);
						icon.Deactivate();
					}
					else {
						icon = icons[i];
					}
					
					icon.Initialize(new Prize((JsonDictionary)itemsJson[i]));
					
					icon.ClickIconEvent += OnClickItemIcon;
				}
			}
			
			yield break;
		}
		
		private void OnViewAdd () {
		
			view.valueExpUI.Play(0, m_exp, 1f, () => {
				
				m_animated = true;
				
			});
		}
		
		private void OnClickNextButton() {
			
			if (m_animated) {
				
				m_clickNextButtonEvent();
			}
			else {
				
				view.valueExpUI.Skip();
				
				m_animated = true;
			}
		}
		
		private void OnClickItemIcon(PrizeIcon icon) {
			
			var isSelected = icon == m_selectedIcon;
			
			if (isSelected) {
				
				icon.Unselect();
				
				view.infoPopupUI.Hide();
				
				m_selectedIcon = null;
			}
			else {
				
				// Unselect every icon before selecting the clicked one, so at most one icon is
				// selected at a time.
				var icons = view.content.GetComponentsInChildren<PrizeIcon>();
				Array.ForEach(icons, i => { i.Unselect(); });
				
				icon.Select();
				
				var prize = icon.model;
				
				view.infoPopupUI.Show(icon.transform, prize.category, prize.prizeName);
				
				m_selectedIcon = icon;
			}
		}
	}
}
