/*
 * Shows one panel of the atelier building screen, picked by Args.type: "info" shows the office
 * info without the background, while "detach", "attach" and "strong" each show one expander panel
 * over it. OnViewLoad keeps the canvas transparent while Initialized switches panels and wires the
 * close button, then makes it visible. Closing removes the action.
 */
namespace Brirezo.Views
{
	using Brirezo.Core;
	using Brirezo.Models;
	using Brirezo.Types;
	using Or.Serialization;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class AtelierBuildingAction : Brirezo.Core.Action<AtelierBuildingView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary officeInfo;
			public readonly string type;
			/// <summary>
			/// When true, OnViewAdd hides the title.
			/// </summary>
			public readonly bool hideFlg;

			public Args(JsonDictionary officeInfo, string type, bool hide)
			{
				this.officeInfo = officeInfo;
				this.type = type;
				this.hideFlg = hide;
			}
		}

		private Args m_args;

		private UserStatus m_status;

		private JsonDictionary m_selectSkillInfo;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Hidden while panels are switched so the intermediate state is never drawn; restored
			// once Initialized returns.
			view.canvasGroup.alpha = 0.0f;
			m_args = eventData.args as Args;
			Initialized();
			view.canvasGroup.alpha = 1.0f;
			yield break;
		}

		private void OnViewAdd()
		{
			if (m_args.hideFlg)
			{
				view.title.SetActive(false);
			}
		}

		private void OnViewRemove()
		{
		}

		private void Initialized()
		{
			m_status = engine.user.status;

			// The background starts on and only the "info" type turns it off; a type string that
			// matches none of the branches shows no panel and only wires the close button.
			view.bg.gameObject.SetActive(true);
			view.DisabledObj();

			if (m_args.type == "info")
			{
				view.bg.gameObject.SetActive(false);
				SetOfficeInfo();
			}
			else if (m_args.type == "detach")
			{
				// Unity runs a coroutine up to its first yield inside StartCoroutine, so each
				// panel is initialized before OnViewLoad restores alpha.
				StartCoroutine(SetExpanderDetach());
			}
			else if (m_args.type == "attach")
			{
				StartCoroutine(SetExpanderSet());
			}
			else if (m_args.type == "strong")
			{
				StartCoroutine(SetExpanderStrong());
			}

			view.closeButton.onClick.AddListener(() =>
			{
				OnClickCloseButton();
			});
		}

		private void SetOfficeInfo()
		{
			view.atelierInfo.gameObject.SetActive(true);
			view.atelierInfo.Initialize();
		}

		private IEnumerator SetExpanderDetach()
		{
			view.expanderDetach.gameObject.SetActive(true);
			view.expanderDetach.Initialize();

			yield break;
		}

		private IEnumerator SetExpanderSet()
		{
			view.expanderSet.gameObject.SetActive(true);
			view.expanderSet.Initialize();

			yield break;
		}

		private IEnumerator SetExpanderStrong()
		{
			view.expanderStrong.gameObject.SetActive(true);
			view.expanderStrong.Initialize();

			yield break;
		}

		private void OnClickCloseButton()
		{
			RemoveSelf();
		}
	}
}
