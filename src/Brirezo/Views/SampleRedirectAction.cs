/*
 * Redirect sample: while its view loads, it asks the dispatcher to move to SampleResultAction. Its
 * other hooks only log their names.
 */
using Brirezo.Core;

namespace Brirezo.Views
{
	public class SampleRedirectAction : SampleActionBase<SampleRedirectView>
	{
		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent ev)
		{
			dispatcher.MoveAction<SampleResultAction>();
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
		}



		private void OnViewRemove()
		{
			this.PrintMethodInfo();
		}
	}
}
