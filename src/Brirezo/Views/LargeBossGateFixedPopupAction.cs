/*
 * Shows a one-button popup with the stats of one large boss equipment, using Args.panel to choose
 * between the growth panel and the saved panel. OnViewLoad fills the stat display and its arrows
 * from Args.equipment, and the confirm button closes the popup with no result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UniRx;

using Or.Serialization;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Commands;

namespace Brirezo.Views
{
    public class LargeBossGateFixedPopupAction : Brirezo.Core.Action<LargeBossGateFixedPopupView>
    {
        private Args m_args = null;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.MainPopup.SetActive(true);
            m_args = eventData.args as Args;

            // A panel value outside these two cases leaves both panels in their state from the
            // view.
            switch (m_args.panel)
            {
                case Panels.Growth:
                    view.Panel_Growth.SetActive(true);
                    view.Panel_Saved.SetActive(false);
                    break;
                case Panels.Saved:
                    view.Panel_Growth.SetActive(false);
                    view.Panel_Saved.SetActive(true);
                    break;
            }
            view.eqParam.setStatusParam(m_args.equipment);
            // false here matches the isNewGet value that the grow popup passes for a fix result.
            view.eqParam.upArrowLWF(m_args.equipment, false);

            //OK選択 -> 画面閉じる
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());

            yield break;
        }

        private void OnConfirm()
        {
            // ポップアップをclose
            RemoveSelf();
        }

        public enum Panels : int
        {
            Growth,
            Saved,
        }

        /// <summary>
        /// panel selects which of the two panels OnViewLoad activates.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly Panels panel;
            public readonly JsonDictionary equipment;

            public Args(JsonDictionary _equipment, Panels _panel)
            {
                equipment = _equipment;
                panel = _panel;
            }
        }
    }
}
