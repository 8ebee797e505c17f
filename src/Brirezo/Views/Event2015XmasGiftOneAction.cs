/*
 * Shows a popup for a single received gift, built from JSON item and equipment lists passed in
 * Args. The main, back and close buttons all just remove the popup. When items holds entries, only
 * the first is shown: its icon by image_id, its quantity, a type icon keyed by usable_type and its
 * name. When both lists are empty, an alert is opened with RemoveSelf passed as its callback.
 */
using Or.Serialization;
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015XmasGiftOneAction : Brirezo.Core.Action<Event2015XmasGiftOneView>
    {
        public class Args : Brirezo.Core.ActionArgs
        {
            public readonly JsonCollection items;
            public readonly JsonCollection equipments;
            public Args (JsonCollection items, JsonCollection equipments)
            {
                this.items = items;
                this.equipments = equipments;
            }
        }

        Args m_args;


        public Event2015XmasGiftOneAction()
        {
        }

        protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            view.button
                .OnClickAsObservable()
                .Subscribe(_ => RemoveSelf());
            view.header.backButton
                .OnClickAsObservable()
                .Subscribe(_ => RemoveSelf());
            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => RemoveSelf());
            if (m_args.items.Count >= 1){
                view.itemIcon.Load(Brirezo.Helpers.ImageHelper.GetItemIconPath((int)m_args.items [0] ["image_id"]));
                // quantity is cast to a string before the suffix is added, so a value of "5" shows
                // as "5個".
                view.itemCount.text = ((string)m_args.items [0] ["quantity"]) + "個";
                // usable_type is turned into text because ImageSelector picks its image by a
                // string key.
                view.typeIcon.selectedKey = m_args.items [0] ["usable_type"].ToString();
                view.itemName.text = (string)m_args.items [0] ["item_name"];
            }else if (m_args.equipments.Count >= 1){
                // isEquip ですよ
            }else{
                Or.DI.Container.Get<Brirezo.Services.ModalService> ().OpenAlert (null, null, RemoveSelf);
            }

            yield break;
        }

    }
}
