/*
 * Drives a large-boss equipment confirmation popup whose layout is chosen by the Panels value in
 * its Args. OnViewLoad calls one setup method, which wires the button clicks, shows one PanelItems
 * entry and sets which buttons are visible. Rewrite and Keep take two steps: Decide swaps in a
 * result panel and reveals Confirm. The close-season modes close on the first Decide or Cancel.
 * Every exit calls RemoveSelf with isConfirm true for acceptance and false for cancel.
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
  public class LargeBossChoicedPopupAction : Brirezo.Core.Action<LargeBossChoicedPopupView> {
		/// <summary>
		/// Member order matches the PanelItems indices used below: Rewrite is 0, Keep 1,
		/// Rewrite_result 2, Keep_result 3, CloseSeason_Growth 4 and CloseSeason_Saved 5, so the
		/// view's array needs at least six entries.
		/// </summary>
		public enum Panels {
			Rewrite,
			Keep,
			Rewrite_result,
			Keep_result,
			CloseSeason_Growth,
			CloseSeason_Saved
		}

    public class Args : ActionArgs {
			public readonly JsonDictionary equipmentParams;
			public readonly Panels panel;

			public Args(Panels _panel, JsonDictionary _equipmentParams = null) {
				equipmentParams = _equipmentParams;
				panel = _panel;
			}
		}

    public class Result : ActionResult {
			public bool isConfirm;
			public Result(bool _isConfirm) {
                isConfirm = _isConfirm;
			}
		}

    private Args m_args;

    private JsonDictionary m_equipment = null;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			// The load args must be an Args instance; otherwise the as cast yields null and
			// reading panel throws.
			m_args = eventData.args as Args;

			// Only four Panels values have a case here; the two result panels are shown by the
			// Decide handlers, not passed in.
			switch(m_args.panel) {
				case Panels.Rewrite: {
					RewitePanel();
				}
				break;
				case Panels.Keep: {
					KeepPanel();
				}
				break;
				case Panels.CloseSeason_Growth: {
					CloseSeasonGrowthPanel();
				}
				break;
				case Panels.CloseSeason_Saved: {
					CloseSeasonSavedPanel();
				}
				break;
			}

			yield return null;
		}

    /// <summary>
    /// false gives the first step, with Decide and Cancel visible and Confirm hidden; true gives
    /// the result step, with only Confirm visible.
    /// </summary>
    private void ButtonSetActives(bool isConfirm) {
			if(!isConfirm) {
				view.DecideButton.gameObject.SetActive(true);
				view.CancelButton.gameObject.SetActive(true);
				view.ConfirmButton.gameObject.SetActive(false);
			}
			else {
				view.DecideButton.gameObject.SetActive(false);
				view.CancelButton.gameObject.SetActive(false);
				view.ConfirmButton.gameObject.SetActive(true);
			}
		}

    private void RewitePanel() {
      m_equipment = m_args.equipmentParams;

      if(m_equipment != null) {
				view.GrowthEqParam.setStatusParam(m_equipment);
				view.GrowthEqParam.upArrowLWF(m_equipment, false);
      }

      // All three buttons are wired here, but Confirm stays hidden until OnRewrite_Decide shows
      // it, so it cannot fire on the first step.
      view.DecideButton.OnClickAsObservable().Subscribe(_ => {
				OnRewrite_Decide();
			});

			view.CancelButton.OnClickAsObservable().Subscribe(_ => {
				OnRewrite_Cancel();
			});

			view.ConfirmButton.OnClickAsObservable().Subscribe(_ => {
				OnRewrite_Finish();
			});

			view.PanelItems[0].SetActive(true);
			ButtonSetActives(false);
		}

    private void OnRewrite_Decide() {
      view.PanelItems[0].SetActive(false);
      view.PanelItems[2].SetActive(true);
      ButtonSetActives(true);
    }

    private void OnRewrite_Cancel() {
			RemoveSelf(new Result(false));
		}

		private void OnRewrite_Finish() {
      RemoveSelf(new Result(true));
    }

    private void KeepPanel() {
      view.DecideButton.OnClickAsObservable().Subscribe(_ => {
				OnKeep_Decide();
			});

			view.CancelButton.OnClickAsObservable().Subscribe(_ => {
				OnKeep_Cancel();
			});

			view.ConfirmButton.OnClickAsObservable().Subscribe(_ => {
				OnKeep_Finish();
			});

			// Keep uses index 1 for its first step and index 3 for its result, mirroring Rewrite's
			// 0 and 2.
			view.PanelItems[1].SetActive(true);
      ButtonSetActives(false);
    }

    private void OnKeep_Decide() {
      view.PanelItems[1].SetActive(false);
      view.PanelItems[3].SetActive(true);
      ButtonSetActives(true);
    }

    private void OnKeep_Cancel() {
			RemoveSelf(new Result(false));
		}

		private void OnKeep_Finish() {
      RemoveSelf(new Result(true));
    }

		private void CloseSeasonGrowthPanel() {
      // Confirm is not subscribed because this mode finishes in one step, and
      // ButtonSetActives(false) keeps it hidden.
      view.DecideButton.OnClickAsObservable().Subscribe(_ => {
				OnCloseSeasonGrowth_Decide();
			});

			view.CancelButton.OnClickAsObservable().Subscribe(_ => {
				OnCloseSeasonGrowth_Cancel();
			});

			view.PanelItems[4].SetActive(true);
			ButtonSetActives(false);
		}

    private void OnCloseSeasonGrowth_Decide() {
      RemoveSelf(new Result(true));
		}

		private void OnCloseSeasonGrowth_Cancel() {
      RemoveSelf(new Result(false));
		}

		private void CloseSeasonSavedPanel() {
      view.DecideButton.OnClickAsObservable().Subscribe(_ => {
				OnCloseSeasonSaved_Decide();
			});

			view.CancelButton.OnClickAsObservable().Subscribe(_ => {
				OnCloseSeasonSaved_Cancel();
			});

			view.PanelItems[5].SetActive(true);
			ButtonSetActives(false);
		}

    private void OnCloseSeasonSaved_Decide() {
      RemoveSelf(new Result(true));
		}

		private void OnCloseSeasonSaved_Cancel() {
      RemoveSelf(new Result(false));
		}
	}
}
