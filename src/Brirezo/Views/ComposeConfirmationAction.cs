/*
 * Shows the target card, one material slot per view group, and the money cost before a synthesis,
 * then sends the synthesize RPC. OnViewLoad stores the args and fills the view, and OnViewAdd
 * wires the close and compose buttons. Compose collects the sequence ids of the non-null materials
 * and calls Synthesis.Synthesize. The reply moves to ComposeAnimationAction before this screen
 * removes itself.
 */
using System.Collections;
using System.Linq;
using Or.Serialization;

namespace Brirezo.Views
{
    using Commands;
    using Core;
    using Models;
    using Net;
    using Queries;

    public class ComposeConfirmationAction : Core.Action<ComposeConfirmationView>
    {
        /// <summary>
        /// Read in Initialize only for the money check.
        /// </summary>
        UserResource m_userResource;

        /// <summary>遷移時の引数クラス</summary>
        public class Args : ActionArgs
        {
            public readonly Card            composeCard;
            public readonly Card[]          sackCards;
            /// <summary>
            /// Its cost entry is shown as text and compared with the user's money.
            /// </summary>
            public readonly JsonDictionary  cost;

            // コンストラクタ
            public Args(
                Card            composeCard,
                Card[]          sackCards,
                JsonDictionary  cost
            )
            {
                this.composeCard    = composeCard;
                this.sackCards      = sackCards;
                this.cost           = cost;
            }
        }
        // 引数
        ComposeConfirmationAction.Args m_args;

        /// <summary>
        /// 起動イベント.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as ComposeConfirmationAction.Args;

            Initialize();
            yield break;
        }

        /// <summary>
        /// 表示時.
        /// </summary>
        void OnViewAdd()
        {
            //　閉じるボタン登録
            view.closeButton.onClick.AddListener(() =>
            {
                RemoveSelf();
            });

            // 合成ボタン登録
            view.composeButton.onClick.AddListener(() =>
            {
                OnClickComposeButton();
            });
        }

        /// <summary>
        /// 初期化処理.
        /// </summary>

        void Initialize()
        {
            m_userResource = engine.user.resource;

            view.composeCard.Initialize(m_args.composeCard, false);

            // The loop bound is the view's group count, so sackCards must be at least that long;
            // null slots are shown as empty.
            for (int i = 0; i < view.group.Length; i++)
            {
                if (m_args.sackCards[i] != null)
                {
                    view.group[i].sackCard.Initialize(m_args.sackCards[i],false);
                }
                else
                {
                    view.group[i].sackCard.Empty();
                }
                
            }
            
            // The honor name object is only switched on here, when the name is non-empty.
            if (!string.IsNullOrEmpty(m_args.composeCard.honorName))
            {
                view.honorName.gameObject.SetActive(true);
                view.honorName.text = m_args.composeCard.honorName;
            }
            view.cardName.text = m_args.composeCard.cardName;
            // The same cost entry is read as a string for display and as a long for the comparison
            // below.
            view.cost.text = (string)m_args.cost["cost"];

            // 所持金で合成できない場合
            if (m_userResource.money < (long)m_args.cost["cost"])
            {
                // When money is below the cost the button starts disabled; otherwise it keeps the
                // view's state.
                view.composeButton.interactable = false;
            }
        }

        void OnClickComposeButton()
        {
            // Disabled before the RPC so a second tap cannot send another request.
            view.composeButton.interactable = false;

            // 空の合成素材を削除
            var sackCards = m_args.sackCards.Where(i => i != null).ToArray();
            // Ids follow the filtered order, so [A, null, B] sends the cardSeqId of A, then of B.
            var materialCardSeqIds = new long[sackCards.Length];
            for (int i = 0; i < materialCardSeqIds.Length; i++)
            {
                materialCardSeqIds[i] = sackCards[i].cardSeqId;
            }
            SynthesisSynthesize(materialCardSeqIds);
        }

        void SynthesisSynthesize(long[] materialCardSeqIds)
        {
            engine.rpc.Call(Synthesis.Synthesize(m_args.composeCard.cardSeqId, materialCardSeqIds), OnRpcSynthesisSyntesize);
        }

        void OnRpcSynthesisSyntesize(JsonObject result)
        {
            // The button stays off while the screen moves on.
            view.composeButton.interactable = false;

            // 引数作成
            var args = new ComposeAnimationAction.Args(m_args.composeCard, m_args.sackCards, (JsonDictionary)result);
            // The unfiltered sackCards, nulls included, go to the animation, which keeps slot
            // positions for its textures.
            dispatcher.MoveAction<ComposeAnimationAction>(args);

            // Close
            RemoveSelf();
        }
    }
}
