/*
 * Result sample screen whose hooks log their names. Its back button moves to SampleTopAction with
 * Args carrying the character id 10320001.
 */
using Brirezo.Core;
using UniRx;

namespace Brirezo.Views
{
	public class SampleResultAction : SampleActionBase<SampleResultView>
	{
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

			view.backButton.OnClickAsObservable()
				.Subscribe(_ => {
					var args = new SampleTopAction.Args(10320001);
					dispatcher.MoveAction<SampleTopAction>(args);
					});
		}



		private void OnViewRemove()
		{
			this.PrintMethodInfo();
		}
	}
}
