/*
 * Shows a popup that raises a building's assign capacity by one in exchange for magic. It loads
 * the selected building from Args, shows the current count and the count plus one, and shows the
 * ok or ng panel depending on whether the user has enough magic. Release sends ExpandAssign with
 * the building id, capacity plus one and the cost, then closes the popup. The buy button opens the
 * shop for the platform and checks the panels again when the shop closes.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;


using UnityEngine;
using UnityEngine.UI;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;

namespace Brirezo.Views {
	public class TerritoryAssignLimitReleaseAction : Brirezo.Core.Action<TerritoryAssignLimitReleaseView> {
		
		private TerritoryAssignLimitReleaseAction.Args m_args = null;
		private Or.Serialization.JsonDictionary m_selectBuildingInfo = null;
		private Brirezo.Models.UserResource m_resource = null;
		private int m_needMagicNextAssignCapacity;
		/// <summary>
		/// OnViewLoad waits until Initialized sets this.
		/// </summary>
		private bool m_loaded = false;

		public TerritoryAssignLimitReleaseAction.OnExpandAssignCallEndDelegate onExpandAssignCallEndDelegate;

		public TerritoryAssignLimitReleaseAction() { }

		public class Args : Brirezo.Core.ActionArgs {
			public readonly Or.Serialization.JsonDictionary selectBuildingInfo;

			public Args(Or.Serialization.JsonDictionary selectBuildingInfo){
				this.selectBuildingInfo = selectBuildingInfo;
			}
		}

		public delegate void OnExpandAssignCallEndDelegate();

		protected override System.Collections.IEnumerator OnViewLoad(Core.ViewLoadEvent eventData) {
			m_args = eventData.args as Args;
			view.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");
			Initialized ();
			while (!m_loaded) { 
				yield return null;
			}
		}

		void OnViewAdd () {
			view.arrow.AttachMovie("arrow_territory_main_MC", null).GotoAndPlay(1);
			SetListener ();
		}

		private void Initialized() {
			m_selectBuildingInfo = m_args.selectBuildingInfo;
			m_resource = engine.user.resource;

			view.nowAssignCount.text = m_selectBuildingInfo["current"]["assign_capacity"].ToString();
			view.addAssignCount.text = (string)(m_selectBuildingInfo ["current"] ["assign_capacity"]) + " + 1";
			SetShowObject ();

			m_loaded = true;
		}

		private void SetShowObject() {
			var current = m_selectBuildingInfo["current"];
			// A boolean false converts to the string "False", so such a value shows only the ng
			// panel and sets no cost text.
			if(current["need_magic_next_assign_capacity"].ToString() != "False"){
				m_needMagicNextAssignCapacity = (int)current["need_magic_next_assign_capacity"];
				var need = m_needMagicNextAssignCapacity.ToString();
				view.needCount.text = need;
				view.ngNeedCount.text = need;
				// For example, 50 magic against a cost of 30 shows ok, while 20 shows ng.
				if(m_resource.magic >= m_needMagicNextAssignCapacity) {
					view.ok.SetActive (true);
					view.ng.SetActive (false);
				}else{
					view.ok.SetActive (false);
					view.ng.SetActive (true);
				}
			}else {
				view.ok.SetActive (false);
				view.ng.SetActive (true);
			}
		}

		private void SetListener() {
			view.releaseButton.onClick.AddListener (() => {
				OnClickReleaseButton();
			});
			view.spBuyButton.onClick.AddListener (() => {
				OnClickSpBuyButton();
			});
			view.closeButton.onClick.AddListener (() => {
				OnClickCloseButton();
			});
		}

		private void OnClickReleaseButton() {
			TerritoryExpandAssign ();
		}

		private void TerritoryExpandAssign() {
			// For example, a capacity of 4 requests 5, paying the cost read in SetShowObject.
			engine.rpc.Call (Brirezo.Commands.Territory.ExpandAssign ((string)m_selectBuildingInfo ["current"] ["building_id"], (int)m_selectBuildingInfo ["current"] ["assign_capacity"] + 1, m_needMagicNextAssignCapacity), OnRpcTerritoryExpandAssign);
		}

		private void OnRpcTerritoryExpandAssign(JsonObject result) {
			// The popup closes whatever the reply holds.
			RemoveSelf ();
		}

		/// <summary>
		/// When the shop closes, the resources are read again so that the ok and ng panels match
		/// the new magic balance.
		/// </summary>
		private void OnClickSpBuyButton(){
			if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE) {
				dispatcher.AddPopupAction<AppleShopAction>(null, null, (r) => {
					m_resource = engine.user.resource;
					SetShowObject();
				}, true);
			}else {
				dispatcher.AddPopupAction<MagicShopAction>(null, null, (r) => {
					m_resource = engine.user.resource;
					SetShowObject();
				}, true);
			}
		}

		private void OnClickCloseButton() {
			RemoveSelf ();
		}
	}
}
