/*
 * Runs a sort-and-filter dialog for accessory items: on load it copies the incoming sort key, job
 * and equip type into the view's panels, hiding the equip panel and separator when no equip type
 * is given. Accept reports the selections through OnChanged only when one differs from the
 * incoming values, then closes.
 */
using Brirezo.Core;
using Brirezo.Views.Item;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class ItemAccessorySortFilterAction : ItemSortFilterAction<ItemAccessorySortFilterView>
    {
        /// <summary>
        /// Kept from load so OnClickAccept can compare the selections against the starting values.
        /// </summary>
        private ItemSortFilterAction.Args _args;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The as cast gives null for other argument types, and the lines below would then
            // throw.
            _args = eventData.args as ItemSortFilterAction.Args;

            view.sortSelectPanel.selectedKey = _args.sortType;
            view.jobFilterSelectPanel.selectedJob = _args.jobId;

            if (string.IsNullOrEmpty(_args.equipType))
            {
                view.equipFilterSelectPanel.gameObject.SetActive(false);
                view.separator.SetActive(false);
            }
            else
            {
                view.equipFilterSelectPanel.gameObject.SetActive(true);
                view.separator.SetActive(true);
                view.equipFilterSelectPanel.selectedEquipType = _args.equipType;
            }

            view.acceptButton.onClick.AddListener(OnClickAccept);
            view.closeButton.onClick.AddListener(() => RemoveSelf());
            yield break;
        }

        private void OnClickAccept()
        {
            if (view.jobFilterSelectPanel.selectedJob != _args.jobId ||
                view.sortSelectPanel.selectedKey != _args.sortType ||
                view.equipFilterSelectPanel.selectedEquipType != _args.equipType)
            {
                OnChanged(view.jobFilterSelectPanel.selectedJob, view.sortSelectPanel.selectedKey, view.equipFilterSelectPanel.selectedEquipType);
            }
            RemoveSelf(null);
        }
    }
}
