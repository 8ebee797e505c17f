/*
 * Runs the weapon sort and filter popup. It copies the starting sort key, job and optional
 * equipment type from Args into the view's panels. The equipment panel and separator are hidden
 * when no equipment type is given. Accept reports the choices through ChangedEvent only if one of
 * them differs from the starting values. Either way it then closes the popup.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Views
{
	public class ItemWeaponSortFilterAction : ItemSortFilterAction<ItemWeaponSortFilterView>
	{
		/// <summary>
		/// Kept from view load so Accept can compare the final choices against the starting ones.
		/// </summary>
		ItemSortFilterAction.Args _args;
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			_args = eventData.args as ItemSortFilterAction.Args;

			view.sortSelectPanel.selectedKey = _args.sortType;
			// This seeds the job panel's key. Reading selectedJob at Accept would throw if no key
			// had been set here or by a click.
			view.jobFilterSelectPanel.selectedJob = _args.jobId;
			if (String.IsNullOrEmpty(_args.equipType)) {
				view.equipFilterSelectPanel.gameObject.SetActive(false);
				view.separator.SetActive(false);
			}
			else{
				view.equipFilterSelectPanel.gameObject.SetActive(true);
				view.separator.SetActive(true);
				view.equipFilterSelectPanel.selectedEquipType = _args.equipType;
			}
			view.acceptButton.onClick.AddListener(OnClickAccept);
			view.closeButton.onClick.AddListener(RemoveSelf);

			yield break;
		}

		private void OnClickAccept()
		{
			// If nothing changed, no event is raised and the popup just closes.
			if (view.jobFilterSelectPanel.selectedJob != _args.jobId
				|| view.sortSelectPanel.selectedKey != _args.sortType
				|| view.equipFilterSelectPanel.selectedEquipType != _args.equipType
				)
			{
				OnChanged(view.jobFilterSelectPanel.selectedJob, view.sortSelectPanel.selectedKey, view.equipFilterSelectPanel.selectedEquipType);
			}
			RemoveSelf(null);
		}
	}
}
