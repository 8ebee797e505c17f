/*
 * Shows a popup for using one item. On view load it reads the Args carried by the load event,
 * shows the icon, a fixed name and the count, and wires two buttons. The close button removes the
 * popup with no result. The use button removes it with a Result holding the growthType from Args,
 * so the opener learns the choice only through that Result.
 */
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015XmasErudoraidoUseAction : Brirezo.Core.Action<Event2015XmasErudoraidoUseView>
    {
        /// <summary>
        /// imageId picks the icon and itemCount is only shown as text, while growthType is never
        /// shown and only handed back in the Result.
        /// </summary>
        public class Args : Brirezo.Core.ActionArgs
        {
            public readonly int imageId;
            public readonly int itemCount;
            public readonly int growthType;
            public Args (int imageId, int itemCount, int growthType)
            {
                this.imageId = imageId;
                this.itemCount = itemCount;
                this.growthType = growthType;
            }
        }
        public class Result : Brirezo.Core.ActionResult
        {
            public int growType;
            public Result(int growType)
            {
                this.growType = growType;
            }
        }

        Args m_args;
    
        public Event2015XmasErudoraidoUseAction ()
        {
        }

        protected override IEnumerator OnViewLoad (Brirezo.Core.ViewLoadEvent eventData)
        {
            // The cast gives null if the event carries another ActionArgs type, and every later
            // use of m_args expects an Args.
            m_args = eventData.args as Args;
            // 閉じるボタン押下
            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    RemoveSelf ();
                });
            view.itemIcon.GetComponent<Brirezo.Helpers.ImageLazyLoader>().Load(Brirezo.Helpers.ImageHelper.GetItemIconPath(m_args.imageId));
            view.itemName.text = "エルドライト";
            // For example, itemCount 3 is shown as "3個".
            view.itemCount.text = m_args.itemCount + "個";
            view.button
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnClickUseButton ();
                });

            yield break;
        }

        void OnClickCloseButton()
        {
            RemoveSelf ();
        }

        void OnClickUseButton()
        {
            RemoveSelf (new Result(m_args.growthType));
        }
    }
}
