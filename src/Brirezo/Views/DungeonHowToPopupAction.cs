/*
 * Loads the dungeon how-to asset bundle, then looks for up to nine numbered page images, each with
 * an optional extra image. It builds one pager per page found and keeps the shown image, arrows
 * and pager highlight in step with m_currentPage. Arrow buttons, pager clicks and horizontal
 * flicks all change pages through MoveR, MoveL or OnClickPager. Those three share a 0.3-second
 * lockout flag, so rapid repeat input is ignored. setPageLimit must run after the bundle request
 * completes and before the pagers are built, because page_max sets the pager count.
 */
using UnityEngine;
using System.Collections;
using Or.DI;
using UniRx;
using Brirezo.Models;
using Brirezo;
using System.Collections.Generic;
using Or;
using Or.Events;
using DG.Tweening;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Views{
  public class DungeonHowToPopupAction : Brirezo.Core.Action<DungeonHowToPopupView> {
    /// <summary>
    /// Page numbers are 1-based and the popup opens on page 1.
    /// </summary>
    int m_currentPage = 1;
    int page_max = 0;
    Sprite[] sprs;//画像[最大ページ数]
    Sprite[] extsprs;//Extra画像[最大ページ数]
    /// <summary>
    /// Upper bound on pages looked for; both sprite arrays get one extra slot so index 0 stays
    /// unused and page n sits at index n.
    /// </summary>
    int PAGE_LIMITER = 9;

    howToPager[] pagers;
    /// <summary>
    /// True while the 0.3 s lockout coroutine runs; the page-move handlers return at once while it
    /// is set.
    /// </summary>
    bool m_isButtonClick = false;

    public DungeonHowToPopupAction(){
    }

    /// <summary>
    /// Tries pages 1 to PAGE_LIMITER and adds one to page_max for each main image that loads; an
    /// extra image is kept only for pages that have one. For example, if only pages 1 to 4 load,
    /// page_max becomes 4.
    /// </summary>
    void setPageLimit(){
      sprs = new Sprite[PAGE_LIMITER+1];
      extsprs = new Sprite[PAGE_LIMITER+1];
      for ( int i=0; i<PAGE_LIMITER ; i++ ) {
        Sprite spr = null;
        spr = setSprite( i+1 );
        if(null != spr){
          sprs[i+1] = spr;
          Sprite extspr = null;
          extspr = setExtraSprite( i+1 );
          if(null != extspr ) {
            extsprs[i+1] = extspr;
          }
          page_max ++ ;
       }
      }

    }
    private Sprite setSprite(int _id) {
      string assetname = Brirezo.Helpers.ImageHelper.GetDungeonHowtoPath(_id);
      AssetLoadService loadService = Container.Get<AssetLoadService>();
      Sprite howtoSprite = loadService.LoadBundleAsset<Sprite>(assetname);
      return howtoSprite;
    }

    private Sprite setExtraSprite(int _id) {
      string assetname = Brirezo.Helpers.ImageHelper.GetDungeonHowtoExtraImagePath( _id, "new" );
      AssetLoadService loadService = Container.Get<AssetLoadService>();
      Sprite howtoSprite = loadService.LoadBundleAsset<Sprite>(assetname);
      return howtoSprite;
    }



    /// <summary>
    /// The index and bundle must finish loading before setPageLimit runs, because the sprite
    /// lookups read straight from the loaded bundle.
    /// </summary>
    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData) {
     ParallelRequest req = new ParallelRequest();
     req.LoadIndex();
     req.LoadBundleAsync("Dungeon/howto");
     req.Request();
     while ( !req.isDone ) yield return null;

     setPageLimit();
     setHowtoImage();

     // Pager i shows page i+1; pagers whose page has an extra image also get that image and the
     // new icon.
     pagers = new howToPager[page_max];
     GameObject obj;
     for ( int i=0 ; i< page_max; i++ ){
       
       obj = Instantiate(view.pagerObj) as GameObject;
       obj.transform.SetParent( view.pagerRoot.transform );
       pagers[i] = obj.GetComponent<howToPager>();
       pagers[i].setPage(i+1);
       pagers[i].ClickEvent += OnClickPager;
       pagers[i].Bt.onClick.AddListener (pagers[i].onClick);
       if(null != extsprs[i+1] ){
        pagers[i].setExtraImage( extsprs[i+1] );
        pagers[i].setNewIcon(true);
       }
     }

     view.Button_ArrowR.OnClickAsObservable().Subscribe(_ => OnClickArrowR());
     view.Button_ArrowL.OnClickAsObservable().Subscribe(_ => OnClickArrowL());
     view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
     gameObject.GetComponent<FlickEventer>().SetLister( OnFlick );
     setPage(m_currentPage);

    }

    void setHowtoImage(){
      //アセットバンドルから読み込んだ画像を反映
      view.howToImage.sprite = sprs[m_currentPage];
    }


    /// <summary>
    /// Reads m_currentPage rather than the argument, so callers assign m_currentPage first. The
    /// left arrow hides on page 1 and the right arrow hides at page_max or beyond.
    /// </summary>
    void setPage(int page){
      //ページに応じて矢印表示非表示、ページャーの設定
      setHowtoImage();
      if(m_currentPage==1){
        view.Obj_ArrowL.SetActive(false);
      }else{
        view.Obj_ArrowL.SetActive(true);
      }
      if(m_currentPage>=page_max){
        view.Obj_ArrowR.SetActive(false);
      }else{
        view.Obj_ArrowR.SetActive(true);
      }
      PagerSwitch();
    }


    /// <summary>
    /// Pagers are walked in array order, so the one at index m_currentPage-1 is highlighted and
    /// every other pager is switched off.
    /// </summary>
    void PagerSwitch(){
      int count = 1;
      foreach(var pager in pagers){
        if(count == m_currentPage){
          pager.PagerSwitch(true);
        }else{
          pager.PagerSwitch(false);

        }
        count++;
      }
    }


    public void OnClickPager(int _page){
      //ページャーが押された時 -> 対応するページに移動
      if(m_isButtonClick){return;}
        setIsButtonClick();
      m_currentPage = _page;
      setPage(m_currentPage);
    }

    void OnClickArrowR(){
      MoveR();
    }
    void MoveR(){
      if(m_isButtonClick){return;}
        setIsButtonClick();
      // At the last page the index stays put and the same page is drawn again.
      if(m_currentPage < page_max){
        m_currentPage ++;
      }
      setPage(m_currentPage);
    }

    void OnClickArrowL(){
      MoveL();
    }
    void MoveL(){
       if(m_isButtonClick){return;}
        setIsButtonClick();
      if(m_currentPage > 1){
        m_currentPage --;
      }
      setPage(m_currentPage);
    }

    void OnClose(){
       RemoveSelf();
    }


    void OnFlick(FlickEventer.Param param){
      //左フリック、右フリック -> ページ移動
      float angle = param.angle;
      // An angle beyond ±150 degrees moves to the next page and one within ±30 degrees moves back.
      // The click sound plays only when a move in that direction is possible.
      if(angle>=150f || angle<=-150f){
        if(m_currentPage < page_max){
          OnClickArrowR();
          Container.Get<SoundService>().Se.Play( SystemSoundType.Codes.CLICK, true );

        }
      }else if(angle<=30 && angle>=-30){
      
        if(m_currentPage > 1){
          OnClickArrowL();
          Container.Get<SoundService>().Se.Play( SystemSoundType.Codes.CLICK, true );

        }
      }
    }

    /// <summary>
    /// Each accepted input starts the lockout timer that clears m_isButtonClick after 0.3 s.
    /// </summary>
    void setIsButtonClick(){
       StopCoroutine(ButtonClickTimer());
       StartCoroutine(ButtonClickTimer());
    }
    IEnumerator ButtonClickTimer() {
        m_isButtonClick = true;
        yield return new WaitForSeconds(0.3f);
        m_isButtonClick = false;
      }



  }
}
