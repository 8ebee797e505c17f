/*
 * Chooses the platform's icon once at Start and sizes the Image to it. App Store and TORVATRA use
 * the assigned sprites, and Google Play loads one from an asset bundle. Anything else falls back
 * to the iPhone sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;

namespace Brirezo.Components.iOS
{
	[RequireComponent(typeof(Image))]
	public class iOSMagicIconSelector : MonoBehaviour
	{
		private const string PlatformPath = "Shared/Common/platform";
		private const string GooglePlayDir = "googleplay";
		
		private Image Image
		{
			get { return image != null ? image : image = GetComponent<Image>() ; }
		}
		
		private Image	image;

		public Sprite iPhoneSprite;
		public Sprite androidSprite;

		void Start()
		{
			//UIのセレクターがかかっている場合はその仕事にゆだねる
			if(GetComponent<Brirezo.Components.UI.ImageSelector>() != null && GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey != "magic"){return;}
		
			StartCoroutine(Initialize());
		}

		IEnumerator Initialize()
		{
			Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();

			Sprite	sprite	= null;

			switch( engine.config.general.SERVICE_PLATFORM )
			{
			case ServicePlatform.APPSTORE:		sprite	= iPhoneSprite;	break;
			case ServicePlatform.TORVATRA:			sprite	= androidSprite;break;
			case ServicePlatform.GOOGLEPLAY:
				var req = new ParallelRequest();
				// The bundle asset is looked up by the iPhone sprite's name plus ".png" under the
				// Google Play folder, so iPhoneSprite must be assigned.
				var assetPath = Helpers.PathHelper.Combine(new []{PlatformPath, GooglePlayDir, iPhoneSprite.name + ".png"});
				req.LoadBundleAssetAsync<Sprite>(assetPath, (path, asset) => {sprite = asset;}, true);
				yield return req.RequestWait(null);
				break;
			}
			// This fallback covers a failed bundle load and any unlisted platform.
			Image.sprite	= sprite != null ? sprite : iPhoneSprite;
			Image.SetNativeSize();
		}
		
	}
}
