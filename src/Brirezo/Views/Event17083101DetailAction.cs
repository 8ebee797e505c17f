/*
 * Shows the event detail popup: it loads one JPG detail image for the event through the shared
 * event image cache and closes itself when either header button is pressed.
 */
using System.Collections;
using UniRx;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Helpers;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17083101DetailAction : Action<Event17083101DetailView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            
            // イメージの読み込み
            string imagepath = ImageHelper.GetEventImagePath(17083101, "detail", ImageHelper.EventImageTypes.JPG);
            Sprite spr = null;
            // Same cache rule as the top screen: load from the bundle and store the sprite when
            // the cache flag is unset, otherwise reuse the cached one.
            if (Container.Get<SpriteCacheService>().getIsEventImageCache() == false)
            {
                // キャッシュが存在しなければ
                var Imageloader = Container.Get<AssetLoadService>();
                spr = Imageloader.LoadBundleAsset<Sprite>(imagepath);

                // キャッシュ
                Container.Get<SpriteCacheService>().EventImageCache(imagepath, spr);
            }
            else
            {
                // キャッシュがあれば OK
                spr = Container.Get<SpriteCacheService>().getEventImageCache(imagepath);
            }
            view.image.sprite = spr;

            // ヘッダー
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickButton());
            // Close and back both call RemoveSelf, so they behave the same.
            view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickButton());
            // Nothing is awaited; the coroutine ends as soon as setup is done.
            yield break;
        }

        private void OnClickButton()
        {
            RemoveSelf();
        }
    }

    public class Event17083101DetailView : Brirezo.Core.View
    {
        public PopupHeader header; // ヘッダー
        public Image image;        // 画像
    }
}
