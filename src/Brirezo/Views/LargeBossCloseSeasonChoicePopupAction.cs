/*
 * Shows two equipment stat sets, from current_equipment and temporarily_equipment, with one button
 * for each. Either button opens a LargeBossChoicedPopupAction in the matching close-season mode as
 * a nested confirmation. This popup closes only when that confirmation returns isConfirm true:
 * with isSave false for the growth choice and true for the saved choice. Cancelling the
 * confirmation leaves this popup open, so the player can choose again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
  public class LargeBossCloseSeasonChoicePopupAction : Brirezo.Core.Action<LargeBossCloseSeasonChoicePopupView> {
    public class Args : ActionArgs {
			public readonly JsonDictionary current_equipment;
			public readonly JsonDictionary temporarily_equipment;

			public Args(JsonDictionary _current_equipment, JsonDictionary _temporarily_equipment) {
				current_equipment = _current_equipment;
        temporarily_equipment = _temporarily_equipment;
			}
		}

    public class Result : ActionResult {
			public bool isSave;
			public Result(bool _isSave) {
                isSave = _isSave;
			}
		}

    private Args m_args;
    private JsonDictionary m_current_equipment;
    private JsonDictionary m_temporarily_equipment;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			m_args = eventData.args as Args;

      // Either equipment may be null; its stats widget is then left as it was authored.
      m_current_equipment = m_args.current_equipment;
      m_temporarily_equipment = m_args.temporarily_equipment;

      if(m_current_equipment != null) {
				view.GrowthEqParam.setStatusParam(m_current_equipment);
        view.GrowthEqParam.upArrowLWF(m_current_equipment, false);
      }

      if(m_temporarily_equipment != null) {
				view.SavedEqParam.setStatusParam(m_temporarily_equipment);
        view.SavedEqParam.upArrowLWF(m_temporarily_equipment, false);
      }

      view.growthEqButton.OnClickAsObservable().Subscribe(_ => {
				OnGrowthEqButton();
			});

			view.savedEqButton.OnClickAsObservable().Subscribe(_ => {
				OnSavedEqButton();
			});

			yield return null;
		}

    public void OnGrowthEqButton() {
      // No equipment is passed, because the CloseSeason_Growth panel never reads equipmentParams.
      LargeBossChoicedPopupAction.Args args = new LargeBossChoicedPopupAction.Args(LargeBossChoicedPopupAction.Panels.CloseSeason_Growth);

      dispatcher.AddPopupAction<LargeBossChoicedPopupAction>(args, null, r => {
				var result = r as LargeBossChoicedPopupAction.Result;
        // Only a confirmed choice closes this popup; for example, pressing Cancel in the nested
        // popup returns isConfirm false and nothing happens here.
        if(result.isConfirm) {
          RemoveSelf(new Result(false));
        }
			}, true);
		}

    public void OnSavedEqButton() {
      LargeBossChoicedPopupAction.Args args = new LargeBossChoicedPopupAction.Args(LargeBossChoicedPopupAction.Panels.CloseSeason_Saved);

      dispatcher.AddPopupAction<LargeBossChoicedPopupAction>(args, null, r => {
				var result = r as LargeBossChoicedPopupAction.Result;
        if(result.isConfirm) {
          // Choosing the saved equipment reports isSave true, the opposite of the growth branch
          // above.
          RemoveSelf(new Result(true));
        }
			}, true);
		}
	}
}
