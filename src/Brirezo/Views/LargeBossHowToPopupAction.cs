/*
 * Shows a paged how-to guide. After the "LargeBoss/howto" bundle finishes loading, setPageLimit
 * probes page images 1 to 9 and counts the ones found into page_max. One pager button is built per
 * counted page, marked with an extra "new" image when one exists. Arrows, pager buttons and flicks
 * within set angle ranges all change m_currentPage, and setPage then refreshes the image, arrow
 * visibility and pager highlight. A shared 0.3 second lock, m_isButtonClick, drops page changes
 * that arrive while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Types;

using UniRx;
using Brirezo.Components;
using Or.Events;
using Brirezo.Services;
using Or.DI;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class LargeBossHowToPopupAction : Brirezo.Core.Action<LargeBossHowToPopupView>
    {
        /// <summary>
        /// Pages are numbered from 1, and the sprite arrays are indexed by page number.
        /// </summary>
        private int m_currentPage = 1;
        private int PAGE_LIMITER = 9;
        int page_max;
        Sprite[] sprs;
        Sprite[] extsprs;

        howToPager[] pagers;
        private bool m_isButtonClick;
        private void setPageLimit()
        {

            // The arrays get PAGE_LIMITER + 1 slots so page numbers 1 to 9 index them directly;
            // slot 0 stays null.
            sprs = new Sprite[PAGE_LIMITER+1];
            extsprs = new Sprite[PAGE_LIMITER + 1];

            for(int i=0;i< PAGE_LIMITER; i++)
            {
                Sprite _tex = null;
                _tex = setSprite(i+1);
                if(null!= _tex)
                {
                    sprs[i + 1] = _tex;

                    Sprite _exsprit = null;
                    _exsprit = setExtraSprite(i + 1);

                    if(null!= _exsprit)
                    {
                        extsprs[i + 1] = _exsprit;

                    }
                    // page_max counts only pages whose main sprite loaded; the extra sprite is
                    // optional and does not affect it. Example: if pages 1 to 4 load and 5 to 9
                    // return null, page_max is 4.
                    page_max += 1;
                }
            }
        }

        private Sprite setSprite(int _id)
        {
            string _path = ImageHelper.GetLargeBossHowtoPath(_id);

            var assetLoadService = DI.Container.Get<AssetLoadService>();
            Sprite _sprite = assetLoadService.LoadBundleAsset<Sprite>(_path);

            return _sprite;
        }

        private Sprite setExtraSprite(int _id)
        {

            string _path = ImageHelper.GetLargeBossHowtoExtraImagePath(_id,"new");

            var assetLoadService = DI.Container.Get<AssetLoadService>();
            Sprite _sprite = assetLoadService.LoadBundleAsset<Sprite>(_path);

            return _sprite;
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("LargeBoss/howto");
            req.Request(null);
            // Waits frame by frame until the bundle request is done, because setPageLimit then
            // loads assets from it synchronously.
            while (!req.isDone)
            {
                yield return null;
            }

            setPageLimit();
            setHowtoImage();

            // One pager per counted page; pager i shows page i + 1, the same mapping PagerSwitch
            // uses.
            pagers = new howToPager[page_max];


            for (int i = 0; i < page_max; i++)
            {
                var instPagerObj = GameObject.Instantiate(view.pagerObj);

                instPagerObj.transform.SetParent(view.pagerRoot.transform);

                pagers[i] = instPagerObj.GetComponent<howToPager>();
                pagers[i].setPage(i+1);

                pagers[i].ClickEvent += OnClickPager;
                pagers[i].Bt.onClick.AddListener(pagers[i].onClick);

                // A page whose "new" extra image loaded gets that image on its pager together with
                // the new icon.
                if (extsprs[i+1]!=null)
                {
                    pagers[i].setExtraImage(extsprs[i + 1]);
                    pagers[i].setNewIcon(true);
                }
            }

            view.Button_ArrowR.OnClickAsObservable().Subscribe(_ => OnClickArrowR());
            view.Button_ArrowL.OnClickAsObservable().Subscribe(_ => OnClickArrowL());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());


            var flickEvent = GetComponent<Or.Events.FlickEventer>();
            flickEvent.SetLister(OnFlick);

            // Called last so the first page's arrows and pager highlight are set after all pagers
            // exist.
            setPage(m_currentPage);
        }
        
        private void setHowtoImage()
        {
            view.howToImage.sprite = sprs[m_currentPage];
        }
        private void setPage(int page) 
        {
            setHowtoImage();

            // Example with page_max 4: page 1 hides the left arrow, page 4 hides the right, and
            // pages 2 and 3 show both; with a single page both are hidden.
            if (m_currentPage == 1)
            {
                view.Obj_ArrowL.SetActive(false);
            }
            else
            {
                view.Obj_ArrowL.SetActive(true);
            }
           
            if (m_currentPage >= page_max)
            {

                view.Obj_ArrowR.SetActive(false);
            }
            else
            {

                view.Obj_ArrowR.SetActive(true);

            }

            PagerSwitch();
        }
        private void PagerSwitch()
        {
            // _num starts at 1 to match the 1-based page numbers, so only the pager for
            // m_currentPage is switched on.
            int _num = 1;

            foreach (howToPager pager in pagers)
            {
                if (_num == m_currentPage)
                {
                    pager.PagerSwitch(true);
                }
                else
                {
                    pager.PagerSwitch(false);
                }
                _num += 1;
            }
        }
        public void OnClickPager(int _page)
        {
            // Clicks during the 0.3 second lock are ignored; an accepted click restarts the lock.
            if (m_isButtonClick) return;

            setIsButtonClick();

            m_currentPage = _page;

            setPage(m_currentPage);
        }
        private void OnClickArrowR()
        {
            MoveR();
        }
        private void MoveR() 
        {
            if (m_isButtonClick) return;

            setIsButtonClick();

            // On the last page the page number stays put, but setPage still runs and the lock
            // still starts.
            if (m_currentPage < page_max)
            {
                m_currentPage += 1;
            }
            setPage(m_currentPage);
        }

        private void OnClickArrowL()
        {
            MoveL();
        }
        private void MoveL() 
        {
            if (m_isButtonClick) return;

            setIsButtonClick();

            // On page 1 the page number stays put, mirroring the upper bound in MoveR.
            if (m_currentPage > 1)
            {
                m_currentPage -= 1;
            }
            setPage(m_currentPage);
        }
        private void OnClose()
        {
            RemoveSelf();
        }

        private void OnFlick(FlickEventer.Param param)
        {

            float _angle = param.angle;

            // Angles at or beyond ±150 step forward, angles within ±30 step back, and any other
            // angle is ignored. Example: 170 on page 2 of 4 moves to page 3, while 90 does
            // nothing. The click sound plays only when the bound check allows a move.
            if (_angle >= 150 || _angle <= -150)
            {
                if (m_currentPage < page_max)
                {
                    OnClickArrowR();
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);
                }
            }
            else if (_angle <= 30 && _angle >= -30)
            {
                if (m_currentPage > 1)
                {
                    OnClickArrowL();
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);
                }
            }
        }
        private void setIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        /// <summary>
        /// Holds m_isButtonClick true for 0.3 seconds of scaled time, then releases it.
        /// </summary>
        private IEnumerator ButtonClickTimer()
        {
            m_isButtonClick = true;

            yield return new WaitForSeconds(0.3f);

            m_isButtonClick = false;
        }

    }
}
