/*
 * Lists up to ten received gifts in the view's fixed slots, with items first and then equipments.
 * The main, back and close buttons all just remove the popup. Every slot is hidden first. Each
 * shown entry then turns its slot on and writes its name and quantity, so slots past the last
 * entry stay hidden.
 */
using Or.Serialization;
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015XmasGiftTenAction : Brirezo.Core.Action<Event2015XmasGiftTenView>
    {
        public class Args : Brirezo.Core.ActionArgs
        {
            public readonly JsonCollection items;
            public readonly JsonCollection equipments;

            public Args(JsonCollection items, JsonCollection equipments)
            {
                this.items = items;
                this.equipments = equipments;
            }
        }

        Args m_args;

        public Event2015XmasGiftTenAction()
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
            // Hiding all slots first means that only as many slots as there are entries (at most
            // ten) end up visible.
            foreach (var item in view.items) {
                item.gameObject.SetActive (false);
            }
            // index is shared by both loops, so equipments take the slots after the items. For
            // example, 7 items and 5 equipments fill slots 0–6 with items and 7–9 with the first
            // three equipments, and the last two equipments are not shown.
            int index = 0;
            if(m_args.items.Count >= 1){
                foreach (JsonDictionary item in m_args.items) {
                    // The cap of 10 is fixed here rather than read from the array lengths, so the
                    // view needs at least ten slots in each array. Entries past the cap are passed
                    // over, but the loop still walks through them.
                    if (index < 10) {
                        view.items [index].gameObject.SetActive (true);
                        view.itemNames [index].text = (string)item["item_name"];
                        view.itemCounts [index].text = (string)item["quantity"] + "個";
                        index++;
                    }
                }
            }
            if(m_args.equipments.Count >= 1){
                foreach (JsonDictionary equipment in m_args.equipments) {
                    if(index < 10) {
                        view.items [index].gameObject.SetActive (true);
                        // Equipment entries are named by equipment_name rather than item_name.
                        view.itemNames [index].text = (string)equipment["equipment_name"];
                        view.itemCounts [index].text = (string)equipment["quantity"] + "個";
                        index++;
                    }
                }
            }

            yield break;
        }
    }
}
