/*
 * Fills a reward popup from one item dictionary and closes it when its button is clicked.
 * OnViewLoad reads the Args passed with the view. It picks the icon, name, type badge and count
 * according to whether the dictionary holds item_name, recipe_name or magic. Then it subscribes
 * the button to OnClickConfirmButton, which removes the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class Event17053101ItemGetAction : Brirezo.Core.Action<Event17053101ItemGetView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary item;

			public Args(JsonDictionary item)
			{
				this.item = item;
			}
		}

		Args m_args;
		
		public Event17053101ItemGetAction() : base()
		{

		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			// Missing or wrong-typed args leave the name and count blank, but the button is still
			// wired below so the popup can be dismissed.
			if (m_args == null || m_args.item == null)
			{
				view.itemCount.text = string.Empty;
				view.itemName.text = string.Empty;
			}
			else
			{
				if (m_args.item.ContainsKey("item_name"))
				{
					view.icon.gameObject.SetActive(true);
					view.StoneIcon.gameObject.SetActive(false);
					view.itemName.text = (string)m_args.item["item_name"];
					if ((int)m_args.item["usable_type"] != 0)
					{
						// A nonzero usable_type becomes the selector key, so 2 selects the image
						// keyed "2"; zero hides the badge instead.
						view.itemType.selectedKey = m_args.item["usable_type"].ToString();
					}
					else
					{
						view.itemType.gameObject.SetActive(false);
					}
					view.icon.Load(ImageHelper.GetItemIconPath((int)m_args.item["image_id"]));
					// Without a positive quantity the count falls back to one.
					if (m_args.item.ContainsKey("quantity") && (int)m_args.item["quantity"] > 0)
					{
						view.itemCount.text = m_args.item["quantity"].ToString() + "個";
					}
					else
					{
						view.itemCount.text = "1個";
					}
				}
				// The three key checks are not exclusive; when several keys are present, each
				// later block overwrites the text and visibility set by the earlier one.
				if (m_args.item.ContainsKey("recipe_name"))
				{
					view.icon.gameObject.SetActive(true);
					view.StoneIcon.gameObject.SetActive(false);
					view.itemName.text = (string)m_args.item["recipe_name"];
					view.itemType.gameObject.SetActive(false);
					view.icon.Load(ImageHelper.GetRecipeIconPath((int)m_args.item["image_id"]));
					view.itemCount.gameObject.SetActive(false);
				}
				if (m_args.item.ContainsKey("magic"))
				{
					view.icon.gameObject.SetActive(false);
					view.StoneIcon.gameObject.SetActive(true);
					view.itemName.text = "シャインストーン";
					view.itemType.gameObject.SetActive(false);
					view.itemCount.text = m_args.item["magic"].ToString() + "個";
				}
			}

			view.button.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickConfirmButton();
			});
			yield break;
		}

		void OnClickConfirmButton() 
		{
			RemoveSelf();			
		}
	}
}
