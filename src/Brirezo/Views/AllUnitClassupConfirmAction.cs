/*
 * Runs the class-up confirmation popup. It shows the required item's icon, name and quantity and
 * the gold cost from Args. The class-up button sends the classup RPC with the card seq id and item
 * id, shows a loading modal until the reply arrives, and closes with a Result. The header's right
 * button closes without a Result.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using UniRx;
    using Brirezo.Core;
    using Brirezo.Net;
    using Brirezo.Commands;
    using Brirezo.Services;
    using Brirezo.Helpers;
    using Or.Serialization;
    using Or;

    public class AllUnitClassupConfirmAction : Action<AllUnitClassupConfirmView>
    {
        #region Public classes

        public class Args : ActionArgs
        {
            public long cardSeqId;
            public JsonDictionary item;
            public int cost;

            public Args(long cardSeqId, JsonDictionary item, int cost) 
            {
                this.cardSeqId = cardSeqId;
                this.item = item;
                this.cost = cost;
            }
        }

        public class Result : ActionResult {}
        #endregion

        #region private members
        /// <summary>
        /// Kept from Args so the click handler can build the RPC after loading.
        /// </summary>
        private long m_cardSeqId;
        private int m_itemId;
        #endregion

        #region Action Callbacks

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var args = eventData.args as Args;
            view.needItemIcon.Load(ImageHelper.GetItemIconPath((int)args.item["image_id"]));
            view.needItemName.text = (string)args.item["item_name"];
            // need_quantity is cast to string, so the item dictionary must store it as text,
            // unlike image_id and item_id, which are cast to int.
            view.needItemValue.text = (string)args.item["need_quantity"];
            view.needGoldValue.text = args.cost.ToString();
            m_cardSeqId = args.cardSeqId;
            m_itemId = (int)args.item["item_id"];

			view.header.rightButton.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickCloseButton();
			});

            view.classupButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickClassupButton();
            });

            yield break;
        }
		#endregion

		#region Private methods

		private void OnClickCloseButton()
		{
			RemoveSelf();
		}

        private void OnClickClassupButton()
        {
            var m = Or.DI.Container.Get<ModalService>();
            m.OpenLoading();

            // The reply closes the loading modal and removes the popup; the response object r is
            // not read.
            engine.rpc.Call(Classup.classup(m_cardSeqId, m_itemId), (JsonObject r) =>
            {
                m.CloseLoading();

                RemoveSelf(new Result());
            });

        }
        #endregion
    }
}
