/*
 * Runs a popup for choosing one tag filter from a set of buttons. When the view loads, each filter
 * button is routed through its ItemSortFilterPopupButton to OnClickFilterButton, and the button
 * whose tag matches the passed tag is switched on. A click records the tag and redraws every
 * button as on or off. Accept closes the popup with a Result holding the chosen tag, and close
 * returns no result.
 */
using System;
using System.Collections;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class ItemSortFilterPopupAction : Brirezo.Core.Action<ItemSortFilterPopupView>
	{
		public class Args : ActionArgs
		{
			public string tag_type = string.Empty;
            public Args(string _tag_type = "")
            {
                tag_type = _tag_type;
            }
		}

		public class Result : ActionResult
		{
			public string tag_type = string.Empty;
            public Result(string _tag_type = "")
            {
                tag_type = _tag_type;
            }
		}

        private Args m_args;
		/// <summary>
		/// Starts as "all" and stays that way only when the caller passes "all".
		/// </summary>
		private string m_selected_tag = "all";
		private ImageSelector[] selecters;

		public ItemSortFilterPopupAction ()
		{
		}

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
            m_args = (Args)eventData.args;
			selecters = new ImageSelector[view.FilterButtons.Length];
			// Any value other than "all" replaces the default, including the empty string given by
			// the parameterless Args. In that case the selected tag becomes "".
			if ((m_args).tag_type != "all") {
				m_selected_tag = m_args.tag_type;
			}

			int count = 0;
			foreach (var bt in view.FilterButtons) {
				var isfpb = bt.gameObject.GetComponent<ItemSortFilterPopupButton> ();
				isfpb.ClickEvent += OnClickFilterButton;
				// The click goes to the button component, which raises ClickEvent with its own
				// tag_name. That event then reaches OnClickFilterButton here.
				bt.onClick.AddListener(isfpb.OnClickFilterButton);
				// selecters is filled in the same order as FilterButtons, so each entry belongs to
				// the button at the same index.
				selecters [count] = bt.GetComponent<ImageSelector> ();
				if (m_selected_tag == isfpb.tag_name){
					// Only the matching button is set here. The others keep whatever key their
					// ImageSelector already had, until the first click sets all of them.
					selecters [count].selectedKey = "on";
				}
				count++;
			}

			view.closeButton.onClick.AddListener(OnClickCloseButton);
			view.acceptButton.onClick.AddListener(OnAccept);
			yield break;
		}

		public void OnClickFilterButton (string _tag_name)
		{
			m_selected_tag = _tag_name;
			foreach (var img in selecters) {
				if (_tag_name == img.gameObject.GetComponent<ItemSortFilterPopupButton> ().tag_name) {
					img.selectedKey = "on";
				} else {
					img.selectedKey = "off";
				}

			}
		}

		public void OnClickCloseButton ()
		{
			// Passing null closes the popup without a Result, so the caller gets no tag.
			RemoveSelf (null);
		}

		void OnAccept(){
			RemoveSelf (new Result(m_selected_tag));
		}   

	}


}
