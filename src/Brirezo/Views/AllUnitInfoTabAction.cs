/*
 * Drives the info tab of a unit screen. It shows the selected card and lets the user toggle its
 * secretary and lock flags, dismiss it, or move to synthesis or transmigration. OnViewLoad reads
 * the user status into a large-boss state before any card is shown, and every call to view.SetCard
 * passes that state. A flag toggle changes the card locally, sends an RPC behind a loading modal,
 * then redraws the view and raises UpdatedCardEvent. A dismissal confirmed in the popup raises
 * RemovedCardsEvent.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Commands;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using System;
using Or.Serialization;
using Or.DI;
using Brirezo.Net;
using System.Collections.Generic;

namespace Brirezo.Views
{
    public class AllUnitInfoTabAction : Core.Action<AllUnitInfoTabView>, IAllUnitTabAction
    {
        private Card m_card;
        private UserStatus m_status;

        /// <summary>
        /// Computed once in OnViewLoad from the user status; SetCard reuses it without recomputing
        /// it.
        /// </summary>
        private AllUnitInfoTabView.LargeBossType m_LargeBossState;

        public event AllUnitAction.OnRemovedCardsDelegate RemovedCardsEvent;
        public event AllUnitAction.OnUpdatedCardDelegate UpdatedCardEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // m_status must be set before setLargeBossState reads it.
            m_status = engine.user.status;
            setLargeBossState();
            yield break;
        }

        void OnViewAdd()
        {
            this.view.secretaryButton.OnValueChangedAsObservable().Subscribe(this.OnClickSecretaryButton);
            this.view.lockButton.OnValueChangedAsObservable().Subscribe(this.OnClickLockButton);

            this.view.layoffButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickLayoffButton();
                    });
            this.view.synthesisButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickSynthesisButton();
                    });
            this.view.transmigrationButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickTransmigrationButton();
                    });

            this.view.abilityButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickAbilityButton();
                    });

            this.view.Page1Button.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickPage(1);
                    });
            this.view.Page2Button.OnClickAsObservable().Subscribe(_ =>
                    {
                        this.OnClickPage(2);
                    });
        }

        public void SetCard(Card card)
        {
            m_card = card;
            view.SetCard(card, m_LargeBossState
            );
        }

        void OnGlobalItemUsed(int effectType)
        {
            // Only effect type 5 unlocks the main card in the view; other values are ignored.
            if (effectType == 5) { view.UnlockMainCard(); }
        }

        void OnClickSecretaryButton(bool secretary)
        {
            if (m_card == null) { return; }
            // A value equal to the card's current flag is ignored, so no RPC is sent when the
            // toggle already matches the card.
            if (secretary == m_card.mainCard) { return; }

            // The flag is set before the call, so the command below is chosen from the new value.
            // UnsetMain takes no card id.
            m_card.mainCard = secretary;

            var modal = Container.Get<ModalService>();

            RpcCommand command = null;
            if (m_card.mainCard)
            {
                command = CardBox.SetMain(m_card.cardSeqId);
            }
            else
            {
                command = CardBox.UnsetMain();
            }

            modal.OpenLoading();

            // The reply is not inspected; the view is redrawn from the card that was already
            // changed.
            engine.rpc.Call(command, (JsonObject r) =>
                    {
                        view.SetCard(m_card, m_LargeBossState
                            );
                        if (UpdatedCardEvent != null)
                        {
                            UpdatedCardEvent(m_card);
                        }
                        modal.CloseLoading(false);
                    });
        }

        void OnClickLockButton(bool locked)
        {
            if (m_card == null) { return; }
            // Same rule as the secretary toggle: an unchanged value sends nothing.
            if (locked == m_card.locked) { return; }

            m_card.locked = locked;


            // Lock and Unlock take an array; here it holds the one card.
            var cards = new long[] { m_card.cardSeqId };

            var modal = Container.Get<ModalService>();

            RpcCommand command = null;
            if (m_card.locked)
            {
                command = CardBox.Lock(cards);
            }
            else
            {
                command = CardBox.Unlock(cards);
            }

            modal.OpenLoading();
            engine.rpc.Call(command, (JsonObject r) =>
                    {
                        // This refresh passes m_LargeBossState, like the secretary refresh.
                        view.SetCard(m_card, m_LargeBossState
                            );
                        if (UpdatedCardEvent != null)
                        {
                            UpdatedCardEvent(m_card);
                        }
                        modal.CloseLoading(false);
                    });
        }

        void OnClickLayoffButton()
        {
            var param = new AllUnitLayoffAction.Args(m_card);

            // The popup result carries the dismissed card. When it has one, listeners receive it
            // as a one-element array.
            dispatcher.AddPopupAction<AllUnitLayoffAction>(param, null, r =>
                    {
                        var result = r as AllUnitLayoffAction.Result;
                        if (result.card != null)
                        {
                            if (RemovedCardsEvent != null)
                            {
                                RemovedCardsEvent(new Card[] { result.card });
                            }
                        }
                    }, true);
        }

        void OnClickSynthesisButton()
        {
            var param = new ComposeAction.Args(m_card.cardSeqId);
            // Leaves this screen for the synthesis action with the card's seq id, so m_card must
            // be set.
            dispatcher.MoveAction<ComposeAction>(param);
        }

        void OnClickTransmigrationButton()
        {
            var param = new TransmigrationAction.Args(m_card.cardSeqId);
            dispatcher.MoveAction<TransmigrationAction>(param);
        }

        void OnClickAbilityButton()
        {
            // Each click flips the ability group between shown and hidden.
            if (this.view.abilityGroup.activeInHierarchy)
            {
                this.view.abilityGroup.SetActive(false);
                return;
            }
            this.view.abilityGroup.SetActive(true);
        }

        void OnClickPage(int page)
        {
            this.view.statusPage1.gameObject.SetActive(page == 2);
            this.view.statusPage2.gameObject.SetActive(page == 1);
        }

        /// <summary>
        /// Defaults to BEFORE_EVENT. Once the feature is released, the state is DEBUT or NOTDEBUT
        /// depending on whether the debut flag is set.
        /// </summary>
        void setLargeBossState()
        {
            m_LargeBossState = AllUnitInfoTabView.LargeBossType.BEFORE_EVENT;

            if (m_status.isLARGE_BOSS_RELEASE())
            {
                if (!m_status.isLARGE_BOSS_DEBUT())
                {
                    m_LargeBossState = AllUnitInfoTabView.LargeBossType.NOTDEBUT;
                }
                else
                {
                    m_LargeBossState = AllUnitInfoTabView.LargeBossType.DEBUT;
                }
            }
            else
            {
                m_LargeBossState = AllUnitInfoTabView.LargeBossType.BEFORE_EVENT;
            }
        }
    }
}
