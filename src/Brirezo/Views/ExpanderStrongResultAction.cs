/*
 * Shows the outcome of a strengthening attempt. OnViewLoad stores the arguments and picks an
 * animation linkage by whether resultInfo holds a "diff_params" key. OnViewAdd reveals one of
 * three panels (success with item details, kept icon, or lost icon), starts the animation
 * coroutine and wires the close and confirm buttons. Both buttons broadcast
 * "OnRemoveExpanderStrongResult" and then remove the action. m_args and m_linkage are set at load
 * and read afterwards, so OnViewLoad has to run before OnViewAdd.
 */
using System.Collections;
using UnityEngine;
using Brirezo.Core;
using Or.Serialization;
using Brirezo.Helpers;
using Or.DI;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Views
{
    public class ExpanderStrongResultAction : Action<ExpanderStrongResultView>
    {
        public class Args : ActionArgs
        {
            public readonly int iconId;
            /// <summary>
            /// Per OnViewAdd: null means the lost panel, non-null without "diff_params" means the
            /// kept panel, and non-null with it means the success panel.
            /// </summary>
            public readonly JsonDictionary resultInfo;

            public Args(int iconId, JsonDictionary resultInfo)
            {
                this.iconId = iconId;
                this.resultInfo = resultInfo;
            }
        }

        private Args m_args;
        private string m_linkage;

        public ExpanderStrongResultAction()
        {

        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The UI stays hidden while the arguments and linkage are set, then is shown again.
            view.UI.SetActive(false);
            // The as cast gives null for args of another type, and every later read of m_args
            // would then throw.
            m_args = eventData.args as Args;

            SetLinkage();

            view.UI.SetActive(true);

            yield break;
        }

        /// <summary>
        /// There are two linkages only: the kept and lost cases both get the miss movie, because
        /// the test checks only for "diff_params".
        /// </summary>
        private void SetLinkage()
        {
            if(m_args.resultInfo != null && m_args.resultInfo.ContainsKey("diff_params"))
            {
                m_linkage = "equipment_strong_result_success";
            }
            else
            {
                m_linkage = "equipment_strong_result_miss";
            }
        }

        private void OnViewAdd()
        {
            // Same test as SetLinkage, so the shown panel agrees with the attached movie.
            if(m_args.resultInfo != null && m_args.resultInfo.ContainsKey("diff_params"))
            {
                view.success.gameObject.SetActive(true);
                view.expander.SetItem(m_args.resultInfo);
            }
            else if(m_args.resultInfo != null)
            {
                view.keep.gameObject.SetActive(true);
                view.keepIcon.Load(ImageHelper.GetExpanderIconPath(m_args.iconId));
            }
            else
            {
                view.lost.gameObject.SetActive(true);
                view.lostIcon.Load(ImageHelper.GetExpanderIconPath(m_args.iconId));
            }

            StartCoroutine(PlayEquipmentMakeResultAnimation());

            view.closeButton.onClick.AddListener(()=> OnClickCloseButton());

            view.confirmButton.onClick.AddListener(() => OnClickConfirmButton());
        }

        /// <summary>
        /// Attaches the chosen movie, waits 0.2 seconds, plays from frame 0, then polls once per
        /// frame until currentFrame reaches totalFrames and stops the movie.
        /// </summary>
        private IEnumerator PlayEquipmentMakeResultAnimation()
        {
            view.player.AttachMovie(m_linkage);

            yield return new WaitForSeconds(0.2f);

            view.player.currentMovie.GotoAndPlay(0);

            bool flg = false;
            while (!flg)
            {
                // The stamp sound is issued on each polled frame whose number falls in 24..25.
                if (view.player.currentMovie.currentFrame >= 24 && view.player.currentMovie.currentFrame <= 25)
                {
                    var seService = Container.Get<SoundService>();

                    seService.Se.Play(SystemSoundType.Codes.STAMP, true);
                }
                if (view.player.currentMovie.currentFrame >= view.player.currentMovie.totalFrames)
                {
                    view.player.currentMovie.Stop();
                    flg = true;
                }
                yield return null;
            }
        }

        private void OnClickCloseButton()
        {
            dispatcher.BroadcastEvent("OnRemoveExpanderStrongResult");

            RemoveSelf();
        }

        private void OnClickConfirmButton()
        {
            dispatcher.BroadcastEvent("OnRemoveExpanderStrongResult");

            RemoveSelf();
        }
    }
}
