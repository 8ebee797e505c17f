/*
 * Loads four rule text assets from bundles in parallel into four text fields and finishes view
 * load only after all arrive. The header buttons remove the action.
 */
using System.Collections;
using UnityEngine;

namespace Brirezo.Views
{
	public class RuleAction : Brirezo.Core.Action<RuleView>
	{
		protected override IEnumerator OnViewLoad (Brirezo.Core.ViewLoadEvent eventData)
		{
			var uri1 = "Shared/LawText/rule1.txt";
			var uri2 = "Shared/LawText/rule2.txt";
			var uri3 = "Shared/LawText/rule3.txt";
			var uri4 = "Shared/LawText/rule4.txt";

			// Each callback writes its own field, so the order in which loads complete does not
			// matter.
			var req = new Brirezo.Services.ParallelRequest();
			req.LoadBundleAssetAsync<TextAsset>(uri1, (path, asset) => {
				view.text.text = asset.text;
			});

			req.LoadBundleAssetAsync<TextAsset>(uri2, (path, asset) => {
				view.text1.text = asset.text;
			});

			req.LoadBundleAssetAsync<TextAsset>(uri3, (path, asset) => {
				view.text2.text = asset.text;
			});

			req.LoadBundleAssetAsync<TextAsset>(uri4, (path, asset) => {
				view.text3.text = asset.text;
			});

			yield return req.RequestWait();
			yield break;	
		}

		private void OnViewAdd ()
		{
			view.header.closeButton.onClick.AddListener (() => RemoveSelf());
			view.header.backButton.onClick.AddListener (() => RemoveSelf());
		}
	}
}
