/*
 * Controls a popup header's button pairs: the left slot shows home, back or neither, and the right
 * slot shows menu or close, each switched by toggling GameObjects. Only the menu button is wired
 * here, in Start. The leftButton and rightButton getters report whichever button of a pair is
 * currently active.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Components;
using Brirezo.Services;

namespace Brirezo.Components
{
	public class PopupHeader : MonoBehaviour
	{
		public enum LeftButton
		{
			HOME,
			BACK,
			NONE,
		}
		
		public enum RightButton
		{
			MENU,
			CLOSE,
		}

		public Button homeButton;
		public Button backButton;

		public Button menuButton;
		public Button closeButton;

		void Start()
		{
			// A menu click queues a MenuAction popup through the Dispatcher, then notifies the
			// TutorialService.
			menuButton.OnClickAsObservable().Subscribe(_ => 
			{
				var dispatcher = Or.DI.Container.Get<Dispatcher>();
				
				dispatcher.AddPopupAction<MenuAction>();

				var tutorialService = Or.DI.Container.Get<TutorialService>();
				tutorialService.OnClick();
			});
		}

		public void ChangeLeftButton(LeftButton type)
		{
			switch (type)
			{
				case LeftButton.HOME:
					homeButton.gameObject.SetActive(true);
					backButton.gameObject.SetActive(false);
					break;
				case LeftButton.BACK:
					homeButton.gameObject.SetActive(false);
					backButton.gameObject.SetActive(true);
					break;
				case LeftButton.NONE:
					homeButton.gameObject.SetActive(false);
					backButton.gameObject.SetActive(false);
					break;
			}
		}

		public void ChangeRightButton(RightButton type)
		{
			switch (type)
			{
				case RightButton.MENU:
					menuButton.gameObject.SetActive(true);
					closeButton.gameObject.SetActive(false);
					break;
				case RightButton.CLOSE:
					menuButton.gameObject.SetActive(false);
					closeButton.gameObject.SetActive(true);
					break;
			}
		}

		public void ChangeButtons(LeftButton left, RightButton right)
		{
			ChangeLeftButton(left);
			ChangeRightButton(right);
		}

		public Button leftButton
		{
			get
			{
				// isActiveAndEnabled also needs active parents, so with NONE or an inactive header
				// this returns backButton.
				if (homeButton.isActiveAndEnabled)
				{
					return homeButton;
				}
				else
				{
					return backButton;
				}
			}
		}

		public Button rightButton
		{
			get
			{
				// Falls back to closeButton under the same conditions.
				if (menuButton.isActiveAndEnabled)
				{
					return menuButton;
				}
				else
				{
					return closeButton;
				}
			}
		}
	}
}
