/*
 * Shows the New Year how-to guide after calling Levelup. If the reply lacks event_level, an alert
 * opens and this action is removed when it closes. Otherwise the header's right button closes the
 * popup and the guide image loads from a fixed local path. Event2016NewYearAction opens it at
 * event level 0 and from its how-to button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;
using Types = Brirezo.Types;
using Or.Serialization;

namespace Brirezo.Views
{
	public class Event2016NewYearHowToAction : Action<Event2016NewYearHowToView>
	{
        //サーバーurlと画像名が異なるので直接定義
        private const string GUIDE_IMAGE_PATH = "Views/Event2016NewYearView/image/howto.png";

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            //レスポンス取得
            var response = engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Event16010101.Levelup(), response);
            if (!response.result.dictionary.ContainsKey("event_level"))
            {
                Container.Get<ModalService>().OpenAlert(null, null, RemoveSelf);
            }
            else 
            {
                view.header.rightButton.OnClickAsObservable().Subscribe(_ =>
                {
                    OnClickCloseButton();
                });

                view.image.GetComponent<ImageLazyLoader>().Load(GUIDE_IMAGE_PATH);
            }
        }

        private void OnClickCloseButton()
        {
            RemoveSelf();
        }
	}
}
