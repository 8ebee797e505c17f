/*
 * Drives a prize result screen: it reads experience, resource amounts and prize boxes from the
 * result JSON, counts the amounts up, and lists the boxes as selectable icons. OnViewLoad parses
 * the data and prepares icons, reusing existing children and adding prefab copies when there are
 * more boxes than icons. OnViewAdd chains the count-ups, and m_animated decides whether the next
 * button skips them or raises ClickNextButtonEvent. Clicking an icon toggles its selection and the
 * info popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Components;
using UniRx;
using Or.Serialization;
using System.Collections;
using System;
using Brirezo.Types;
using Brirezo.Components.UI;
using Brirezo.Components.BattleResult;

namespace Brirezo.Views
{
	public class Event16122801ResultPrizeAction : global::Brirezo.Core.Action<Event16122801ResultPrizeView>
	{
		public class Args : global::Brirezo.Core.ActionArgs
		{
			public readonly JsonDictionary resultJson;
			
			public Args( JsonDictionary resultJson )
			{
				this.resultJson = resultJson;
			}
		}
		
		
		private PrizeIcon m_selectedIcon = null;
		private bool m_animated = false;
		private int m_exp;
		private int m_money;
		private int m_food;
		private int m_wood;
		private int m_stone;
		private int m_iron;
		private JsonDictionary m_deckJson;
		private Args m_args;
		
		
		/*
		 * イベント
		 */
		
		private System.Action onClickNextButtonListener = () => {};
		/// <summary>
		/// Add and remove go to a field that starts as an empty delegate, so OnClickNextButton can
		/// raise it with no subscribers.
		/// </summary>
		public event System.Action ClickNextButtonEvent
		{
			add { onClickNextButtonListener += value; }
			remove { onClickNextButtonListener -= value; }
		}
		
		protected override IEnumerator OnViewLoad ( ViewLoadEvent eventData )
		{
			Args args = eventData.args as Args;
			m_args = args;

			if( m_args.resultJson.ContainsKey( "elevation" ) )
			{
				view.txt_FloorCount.text = (string)m_args.resultJson["elevation"];
			}
			
			view.nextButton.OnClickAsObservable().Subscribe( _ => OnClickNextButton() );
			
			view.infoPopupUI.Hide();

			if( m_args.resultJson.ContainsKey( "prize" ) )
			{
				JsonDictionary prizeJson = (JsonDictionary)m_args.resultJson["prize"];
				// Resource amounts stay 0 when the prize has no resource entry, so those counters
				// run from 0 to 0.
				m_exp = (int)prizeJson["exp"];

				if( prizeJson.ContainsKey("resource"))
				{
					JsonDictionary resourceJson = (JsonDictionary)prizeJson["resource"];
					
					m_money = (int)resourceJson["money"];
					m_food = (int)resourceJson["food"];
					m_wood = (int)resourceJson["wood"];
					m_stone = (int)resourceJson["stone"];
					m_iron = (int)resourceJson["iron"];
				}
			}
			
			PrizeIcon[] icons = view.content.GetComponentsInChildren<PrizeIcon>();
			// Every icon starts deactivated, and those beyond the number of boxes stay that way.
			Array.ForEach(icons, icon => icon.Deactivate());
			
			if( m_args.resultJson.ContainsKey( "boxes" ) )
			{
				JsonCollection itemsJson = (JsonCollection)m_args.resultJson["boxes"];
				for( int i = 0; i < itemsJson.Count; i++ )
				{
					PrizeIcon icon;
					if( i >= icons.Length )
					{
						// When there are more boxes than existing icons, a prefab copy is parented
						// under content, so later GetComponentsInChildren calls find it too.
						icon = UnityEngine.Object.Instantiate(view.prizeIconPrefab);
						icon.transform.SetParent( view.content.transform );
						icon.Deactivate();
					}
					else
					{
						icon = icons[i];
					}
					
					icon.Initialize( new Prize( (JsonDictionary)itemsJson[i] ));
					icon.ClickIconEvent += OnClickItemIcon;
				}
			}


			yield break;
		}

		private void OnViewAdd()
		{
			view.valueExpUI.Play( 0, m_exp, 1.0f, callback: () => 
			{
				view.valueMoneyUI.Play( 0, m_money, 1.0f, callback: () => 
				{
					// Experience counts up first, then money, then the four resources together;
					// the captured counter falls 4, 3, 2, 1, 0 as each resource finishes, and the
					// last one marks the animation done.
					int remain = 4;

					view.valueFoodUI.Play( 0, m_food, 1.0f, callback: () => OnCountUp(--remain));
					view.valueWoodUI.Play( 0, m_wood, 1.0f, callback: () => OnCountUp(--remain));
					view.valueStoneUI.Play( 0, m_stone, 1.0f, callback: () => OnCountUp(--remain));
					view.valueIronUI.Play( 0, m_iron, 1.0f, callback: () => OnCountUp(--remain));
				});
			});
		}
		
		private void OnClickNextButton()
		{
			if( m_animated ) onClickNextButtonListener();
			else
			{
				// Skipping marks the animation done right away, without waiting for the counters'
				// callbacks.
				view.valueExpUI.Skip();
				view.valueMoneyUI.Skip();
				view.valueFoodUI.Skip();
				view.valueWoodUI.Skip();
				view.valueStoneUI.Skip();
				view.valueIronUI.Skip();
				m_animated = true;
			}
		}

		private void OnCountUp(int remain)
		{
			if(remain == 0)
			{
				m_animated = true;
			}
		}
		
		private void OnClickItemIcon( PrizeIcon icon )
		{
			// Clicking the selected icon again clears the selection and hides the popup; clicking
			// another icon first clears every icon, so only one stays selected.
			bool isSameIcon = icon == m_selectedIcon;
			if( isSameIcon )
			{
				icon.Unselect();
				view.infoPopupUI.Hide();
				m_selectedIcon = null;
			}
			else
			{
				PrizeIcon[] icons = view.content.GetComponentsInChildren<PrizeIcon>();
				Array.ForEach( icons, i => i.Unselect() );
				icon.Select();
				
				Prize model = icon.model;
				view.infoPopupUI.Show( icon.transform, model.category, model.prizeName );
				m_selectedIcon = icon;
			}
		}
	}
}
