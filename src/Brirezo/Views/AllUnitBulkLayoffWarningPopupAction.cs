/*
 * Runs the warning popup shown before a bulk layoff. On load it switches on the rarity and level
 * warning texts that Args asks for, then wires the confirm, cancel and close buttons. Confirm
 * removes the popup with a Result. Cancel and the header close button remove it without one, so
 * the caller can tell a confirmation from a dismissal.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using UniRx;
    using Brirezo.Core;

    public class AllUnitBulkLayoffWarningPopupAction : Action<AllUnitBulkLayoffWarningPopupView>
    {
        #region Public classes

        /// <summary>
        /// Flags that decide which of the two warning texts are shown.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly bool isWarning_rarity;
            public readonly bool isWarning_lv;
            public Args(bool _isWarning_rarity, bool _isWarning_lv)
            {
                isWarning_rarity = _isWarning_rarity;
                isWarning_lv = _isWarning_lv;
            }
        }

        public class Result : ActionResult {}
        #endregion

        #region private members

        private Args m_args = null;

        #endregion

        #region Action Callbacks

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // If the args are missing or of another type, neither warning is switched on, and the
            // texts keep the active state the view already has.
            m_args = eventData.args as Args;

            if (m_args != null)
            {
                if (m_args.isWarning_rarity)
                {
                    view.WarningText_Rarity.SetActive(true);
                }

                if (m_args.isWarning_lv)
                {
                    view.WarningText_Lv.SetActive(true);
                }
            }

            view.ConfirmButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnConfirm();
            });
            view.CancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnCancel();
            });
            view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnCancel();
            });
            yield break;
        }

        #endregion

        #region Private methods

        private void OnConfirm()
        {
            RemoveSelf(new Result());
        }

        private void OnCancel()
        {
            RemoveSelf();
        }
        #endregion
    }
}
