/*
 * Controls the resource limit error view. Loading does nothing, and once added, both the header
 * close button and the view's button remove the action.
 */
using Brirezo.Core;
using Brirezo.Components;
using UniRx;

namespace Brirezo.Views
{
	public class ResourceLimitErrorAction : Action<ResourceLimitErrorView>
	{
		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			yield break;
		}
		
		
		private void OnViewAdd()
		{
			view.header.closeButton.OnClickAsObservable()
				.Subscribe(_ => RemoveSelf());
			view.button.OnClickAsObservable()
				.Subscribe(_ => RemoveSelf());
		}
	}
}
