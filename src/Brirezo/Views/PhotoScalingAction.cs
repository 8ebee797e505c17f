/*
 * Shows a sprite from an asset bundle, at a path given in Args, and lets the user drag it around
 * inside the view and close it. OnViewLoad waits for the sprite load before SetupView wires up the
 * close button and the drag handler.
 */
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine;

namespace Brirezo.Views
{
	public class PhotoScalingAction : Brirezo.Core.Action<PhotoScalingView>
	{
		private Rect _viewRect;


		public PhotoScalingAction() : base()
		{
		}


		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			string assetPath = (eventData.args as Args).assetPath;
			yield return LoadResources(assetPath);
			SetupView();
		}


		public class Args : ActionArgs
		{
			public string assetPath;

			public Args(string assetPath)
			{
				this.assetPath = assetPath;
			}
		}


		private Coroutine LoadResources(string assetPath)
		{
			ParallelRequest request = new ParallelRequest();
			request.LoadBundleAssetAsync<Sprite>(assetPath, (path, sprite) => {
				view.image.sprite = sprite;
			});
			return request.RequestWait();
		}


		private void SetupView()
		{
			// The view bounds are captured once here, in the view's local space, for OnDrag's
			// clamp.
			this._viewRect = view.GetComponent<RectTransform>().rect;

			view.closeButton.onClick.AddListener(() => {
				RemoveSelf();
			});
			view.dragArea.DragEvent += OnDrag;
		}


		/// <summary>
		/// Moves the image by the drag delta and clamps its position to the view rect in local
		/// space. For example, with rect x -320 and width 640, a local x of 400 becomes 320.
		/// </summary>
		private void OnDrag(Vector2 delta)
		{
			var pos = view.transform.InverseTransformPoint(view.image.transform.position + (Vector3)delta);
			pos.x = Mathf.Clamp(pos.x, _viewRect.x, _viewRect.x + _viewRect.width);
			pos.y = Mathf.Clamp(pos.y, _viewRect.y, _viewRect.y + _viewRect.height);
			view.image.transform.position = view.transform.TransformPoint(pos);
		}
	}
}
