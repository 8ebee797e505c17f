/*
 * Every stage is awaited before the next one starts: banner, then shared bundles, then the event
 * button assets one at a time. NextAction runs only after all of them.
 */
using System.Collections;
using UnityEngine;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.Serialization;
using DI = Or.DI;

namespace Brirezo.Views
{
    public partial class TitleAction
    {
        /// <summary>
        /// ログイン後のダウンロード. ローディングバナーを出し, 共通バンドル (BUNDLES) と開催中イベントの
        /// メニューボタンを読み込んで進捗を表示し, 次の画面へ進む.
        /// </summary>
        IEnumerator Download()
        {
            this.view.start.SetActive(false);
            this.view.download.SetActive(true);

            // ローディングバナー
            var rpc = DI.Container.Get<RpcService>();
            var response = rpc.ObtainResponse();
            yield return rpc.CallWait(Banner.GetLoading(), response);
            var banner = (JsonDictionary)response.result;
            // The banner is loaded and enabled only for a positive banner_id; isLoadBannerEnable
            // becomes true either way.
            if (banner != null && banner.ContainsKey("banner_id") && (int)banner["banner_id"] > 0)
            {
                int bannerId = (int)banner["banner_id"];
                // The path helper is picked by the configured age requirement.
                m_loading_banner_path = (engine.config.general.AGE_REQUIREMENTS == AgeRequirements.EVERYONE)
                    ? ImageHelper.GetiOSLoadingBannerPath(bannerId)
                    : ImageHelper.GetTorvatraLoadingBannerPath(bannerId);
                var bannerRequest = new ParallelRequest();
                bannerRequest.LoadIndex();
                bannerRequest.LoadBundleAsync(PathHelper.AssetPathToBundlePath(m_loading_banner_path));
                yield return bannerRequest.RequestWait();
                LoadBannerEnable();
            }
            isLoadBannerEnable = true;

            // 共通バンドル
            var request = new ParallelRequest();
            request.LoadIndex();
            foreach (var bundle in BUNDLES)
            {
                request.LoadBundleAsync(bundle);
            }
            request.Request();
            // Redrawn once per frame. For example, progress 0.456 shows as "45", since the
            // percentage is floored.
            while (!request.isDone)
            {
                this.view.progressBar.normalizedValue = request.progress;
                this.view.progressValue.text = Mathf.FloorToInt(request.progress * 100f).ToString();
                yield return null;
            }
            // Set here because the loop exits as soon as isDone is true, before the final progress
            // is drawn.
            this.view.progressBar.normalizedValue = 1.0f;
            this.view.progressValue.text = "100";

            // 開催中イベントのメニューボタン
            var eventIds = EventHelper.getNowEventMainIDs();
            if (eventIds != null)
            {
                foreach (var eventId in eventIds)
                {
                    yield return StartCoroutine(LoadEventMenuButtonAsset(eventId));
                }
            }

            yield return StartCoroutine(NextAction());
        }
    }
}
