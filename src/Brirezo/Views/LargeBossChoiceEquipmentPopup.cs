/*
 * Popup that lets the player keep either a newly obtained equipment or the one stored earlier.
 * OnViewLoad reads both from the notice in Args, fills the two parameter panels without the
 * level-up effect, and wires the two buttons. Each button opens a LargeBossChoicedPopupAction
 * confirmation (Rewrite or Keep). On confirm the popup removes itself, returning isSave true for
 * the new item or false for the stored one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Brirezo.Core;
using Or.Serialization;

namespace Brirezo.Views
{
    public class LargeBossChoiceEquipmentPopupAction : Action<LargeBossChoiceEquipmentPopupView>
    {
        public class Args : ActionArgs
        {
				public readonly Or.Serialization.JsonDictionary equipmentNotice;
            public Args( Or.Serialization.JsonDictionary _equipmentNotice)
            {
				equipmentNotice = _equipmentNotice;      
            }
        }

        public class Result : ActionResult
        {
			/// <summary>
			/// True when the new equipment replaces the stored one, false when the stored one is
			/// kept.
			/// </summary>
			public bool isSave;
			public Result(bool _isSave){
					isSave = _isSave;
				}
        }

        private Args m_args;
		private JsonDictionary m_notice;
		private JsonDictionary m_equipment;
		private JsonDictionary m_temporarily_equipment;

		/// <summary>
		/// Set while a confirmation popup is open so a second tap can't open another.
		/// </summary>
		private bool m_equipment_popup = false;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
			m_notice = m_args.equipmentNotice;
			
			// Both keys are optional. A missing "equipment" leaves its panel unfilled and
			// m_equipment null, and that null is then passed to the Rewrite confirmation.
			if(m_notice.ContainsKey("equipment"))
			{
				m_equipment = (JsonDictionary)m_notice["equipment"];
				view.GrowthEqParam.setStatusParam(m_equipment);
				view.GrowthEqParam.upArrowLWF(m_equipment,false);
			}
			if(m_notice.ContainsKey("temporarily_equipment"))
			{
				m_temporarily_equipment = (JsonDictionary)m_notice["temporarily_equipment"];
				view.SavedEqParam.setStatusParam(m_temporarily_equipment);
				view.SavedEqParam.upArrowLWF(m_temporarily_equipment,false);
			}
				
			view.growthEqButton.OnClickAsObservable().Subscribe(_ =>
			{
					OnGrowthEqButton();
			});

			view.savedEqButton.OnClickAsObservable().Subscribe(_ =>
			{
					OnSavedEqButton();
			});

			yield return null;
        }

		//新しく入手した装備を保存
		public void OnGrowthEqButton()
		{
			if (m_equipment_popup) 
				return;
				
			m_equipment_popup = true;
			var ArgsPop = new LargeBossChoicedPopupAction.Args(LargeBossChoicedPopupAction.Panels.Rewrite,m_equipment);
			dispatcher.AddPopupAction<LargeBossChoicedPopupAction>(ArgsPop, null, r =>
			{
				var tr = r as LargeBossChoicedPopupAction.Result;
				
				if (tr.isConfirm) 
					RemoveSelf(new LargeBossChoiceEquipmentPopupAction.Result(true));

				// Cleared whether the player confirmed or cancelled, so the buttons work again
				// after a cancel.
				m_equipment_popup = false;
			});
		}

		//保存された装備を維持
		public void OnSavedEqButton()
		{	if (m_equipment_popup) 
				return;
				
			m_equipment_popup = true;

			// Keep passes no equipment, since nothing new is written.
			var ArgsPop = new LargeBossChoicedPopupAction.Args(LargeBossChoicedPopupAction.Panels.Keep,null);
			dispatcher.AddPopupAction<LargeBossChoicedPopupAction>(ArgsPop, null, r =>
			{
				var tr = r as LargeBossChoicedPopupAction.Result;
				if (tr.isConfirm) 
					RemoveSelf(new LargeBossChoiceEquipmentPopupAction.Result(false));

				m_equipment_popup = false;
			});
		}

    }

    public class LargeBossChoiceEquipmentPopupView : Brirezo.Core.View
    {
    public LargeBossEquipmentParam GrowthEqParam;
    public LargeBossEquipmentParam SavedEqParam;
    public UnityEngine.UI.Button growthEqButton;
    public UnityEngine.UI.Button savedEqButton;
    }

}
