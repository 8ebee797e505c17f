/*
 * Sample popup whose lifecycle hooks each log their own name. The open button stacks a
 * SamplePopupChildAction popup. The close button removes this popup with a Result carrying "test",
 * which the opener receives through its result callback.
 */
using Brirezo.Core;
using Brirezo.Components;
using UniRx;

namespace Brirezo.Views
{
	public class SamplePopupAction : SampleActionBase<SamplePopupView>
	{
		/// <summary>
		/// Result payload that the opener casts the returned ActionResult to.
		/// </summary>
		public class Result : ActionResult
		{
			public string text;
			public Result(string text)
			{
				this.text = text;
			}

		}

		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent ev)
		{
			this.PrintMethodInfo();
			yield break;
		}



		private void OnViewChange()
		{
			this.PrintMethodInfo();
		}



		private void OnViewChanged()
		{
			this.PrintMethodInfo();
		}



		private void OnViewAdd()
		{
			this.PrintMethodInfo();



			
			view.openButton.OnClickAsObservable()
				.Subscribe(_ => {
					dispatcher.AddPopupAction<SamplePopupChildAction>();
					});

			view.closeButton.OnClickAsObservable()
				.Subscribe(_ => {
					var result = new Result("test");
					RemoveSelf(result);
					});
		}



		private void OnViewRemove()
		{
			this.PrintMethodInfo();
		}
	}
}
