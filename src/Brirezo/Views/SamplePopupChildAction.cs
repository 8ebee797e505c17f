/*
 * Child popup opened from the sample popup. Its hooks log their names, and its single button
 * removes it without a result.
 */
using Brirezo.Core;
using Brirezo.Components;
using UniRx;

namespace Brirezo.Views
{
	public class SamplePopupChildAction : SampleActionBase<SamplePopupChildView>
	{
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


			view.button.OnClickAsObservable()
				.Subscribe(_ => RemoveSelf());
		}



		private void OnViewRemove()
		{
			this.PrintMethodInfo();
		}
	}
}
