using UnityEngine;
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Models;
using Brirezo.Types;
using System.Collections.Generic;
using UnityEngine.UI;


namespace Brirezo.Views
{
    /// <summary>
    /// Popup for choosing an equipment part and job filter; the choice is returned only through the
    /// OK button.
    /// </summary>
    public class TerritoryEquipFilterPopupAction : Action<TerritoryEquipFilterPopupView>
    {
        /// <summary>
        /// Args.
        /// </summary>
        public class Args: ActionArgs
        {
            /// <summary>
            /// 部位
            /// </summary>
            public readonly int part;

            /// <summary>
            /// 職業
            /// </summary>
            public readonly int jobId;

            public Args(int part, int jobId)
            {
                this.part = part;
                this.jobId = jobId;
            }
        }

        /// <summary>
        /// Result.
        /// </summary>
        public class Result: ActionResult
        {
            /// <summary>
            /// 選択した部位
            /// </summary>
            public int selectPart;
            /// <summary>
            /// 選択した職業
            /// </summary>
            public int selectedJobId;

            public Result(int part, int jobId)
            {
                selectPart = part;
                selectedJobId = jobId;
            }
        }

        /// <summary>
        /// 引数
        /// </summary>
        private Args m_args;

        /// <summary>
        /// 選択した部位
        /// </summary>
        private int m_part;
        /// <summary>
        /// 選択した職業Id
        /// </summary>
        private int m_jobId;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            Initialized();

            yield break;
        }

        void Initialized()
        {
            // Working copies start from the incoming args and are only handed back on OK, so
            // closing leaves the caller's filter untouched.
            m_part = m_args.part;
            m_jobId = m_args.jobId;

            // フィルター有効化
            ActiveAllFilterButton();
            ActiveAllJobButton();


            view.filterButtons.Initialize(m_part);
            // For part 2 the job filter does not apply, so the job buttons are disabled and not
            // initialised with the incoming job id.
            if (m_part == 2) {
                DisableAllJobButton();
            } else {
                view.jobButtons.Initialize(m_jobId);
            }

            SetListener();
        }

        private void SetListener()
        {
            // 装備の部位別選択ボタン
            for (int i=0; i < view.filterButtons.filterGroups.Length; i++) {
                // Copied into a local so that each lambda captures its own part, not the shared
                // loop index.
                int part = view.filterButtons.filterGroups [i].part;
                view.filterButtons.filterGroups [i].button.onClick.AddListener (() => {
                    OnClickFilterButton (part);
                });
            }

            // 職業フィルターボタン
            for (int i=0; i < view.jobButtons.jobGroups.Length; i++) {
                // Same per-iteration copy for the job id, so each job button reports its own id.
                int jobId = view.jobButtons.jobGroups [i].jobId;
                view.jobButtons.jobGroups [i].button.onClick.AddListener (() => {
                    OnClickJobButton (jobId);
                });
            }

            // 閉じるボタン
            view.header.closeButton.onClick.AddListener(() => {
                RemoveSelf();
            });

            // OKボタン
            view.entryButton.onClick.AddListener(() => {
                OnClickEntryButton();
            });

        }

        /// <summary>
        /// 装備の部位別選択
        /// </summary>
        /// <param name="part">Part.</param>
        private void OnClickFilterButton(int part)
        {
            m_part = part;
            view.filterButtons.SetFilterKindButton(m_part);

            // Choosing part 2 forces the job back to 0 and greys out the job buttons; picking any
            // other part re-enables them but keeps the last job id.
            if (m_part == 2) {
                DisableAllJobButton();
                m_jobId = 0;
                view.jobButtons.SetEquipJobFilter (m_jobId);

            } else {
                ActiveAllJobButton();
            }


        }

        /// <summary>
        /// 指定の装備職業フィルター
        /// </summary>
        /// <param name="jobId">Job identifier.</param>
        private void OnClickJobButton(int jobId)
        {
            m_jobId = jobId;
            view.jobButtons.SetEquipJobFilter (jobId);

        }

        /// <summary>
        /// 決定ボタン
        /// </summary>
        void OnClickEntryButton()
        {
            // Returns the working part and job, including a job of 0 forced by choosing part 2.
            RemoveSelf(new Result(m_part, m_jobId));
        }

        void ActiveAllFilterButton()
        {
            for (int i=0; i < view.filterButtons.filterGroups.Length; i++) {
                view.filterButtons.filterGroups [i].button.interactable = true;
            }
        }

        void ActiveAllJobButton()
        {
            for (int i = 0; i < view.jobButtons.jobGroups.Length; i++) {
                view.jobButtons.jobGroups [i].button.interactable = true;
            }
        }

        void DisableAllFilterButton()
        {
            for (int i=0; i < view.filterButtons.filterGroups.Length; i++) {
                view.filterButtons.filterGroups [i].button.interactable = false;
            }
        }

        void DisableAllJobButton()
        {
            for (int i = 0; i < view.jobButtons.jobGroups.Length; i++) {
                view.jobButtons.jobGroups [i].button.interactable = false;
            }
        }

    }

}
