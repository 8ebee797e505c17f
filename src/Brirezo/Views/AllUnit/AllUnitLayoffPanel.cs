/*
 * Fills a layoff confirmation card from a Card plus master data and plays the approval stamp over
 * it. SetCard must run first: it loads the character and item icons, writes the name, level, job
 * and rank fields, and keeps the stamp movie that AnimateApproval later reparents under
 * stampLwfRoot and plays. AnimateApproval is a coroutine that ends when the stamp reaches frame
 * 20, after which a caller can fade the panel through alpha, which writes to the CanvasGroup on
 * this object.
 */
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;
using Or.DI;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using LWF;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitLayoffPanel : MonoBehaviour
    {
    	public Image        charaIcon;
		public ImageLazyLoader charaIconLoader;
		public ImageLazyLoader itemIconLoader;
		public ImageLazyLoader itemIconLoader_2;
		public Text         honorName;
        public Text         charaName;
        public Text         charaLevel;
        public JobIcon      jobIcon;
        public Text         className;
		public JobRankStars jobRankStars;
		public Image        itemIcon;
		public Text         itemName;
		public Text         itemName_2;
		public GameObject   UIpartsRoot;
		public Transform    stampLwfRoot;
		LWFPX               lwfpx_stamp;

    	public LWFPX getStampLWF(){return lwfpx_stamp;}

        public void SetCard(Card card,LWFPX _lwf,bool isUIactive = false)
        {
			UIsetActive(isUIactive);
       		var masterService = Container.Get<MasterService>();
       		// The job row is looked up by both job id and job rank; its price item name, quantity
       		// and image id fill the first item row below.
       		var job = masterService.Get<Queries.Jobs>().Get((int)card.jobId,(int)card.jobRank);

        	// レアリティチケット情報取得 マスタを引く
        	int rarity = (int)card.rarity;
        	var priceItem = masterService.Get<Queries.CardPriceItems>().Get( rarity );
        	// With no price item for this rarity, the second item row keeps its previous active
        	// state and text.
        	if( priceItem != null ){
        		itemIconLoader_2.gameObject.SetActive(true);
        		itemIconLoader_2.Load(ImageHelper.GetItemIconPath((int)priceItem.ImageId));
        		// A quantity above one becomes a suffix, e.g. quantity 3 gives "<name> x3";
        		// quantity 1 shows the bare name.
        		if( priceItem.Quantity > 1 ){
        			itemName_2.text = priceItem.ItemName + " x" + priceItem.Quantity;
        		}else{
        			itemName_2.text = priceItem.ItemName;
        		}
        	}

			charaIconLoader.Load(ImageHelper.GetCharaIconPath((int)card.cardId));
			itemIconLoader.Load(ImageHelper.GetItemIconPath((int)job.priceItemImageId));

			if( !string.IsNullOrEmpty(card.honorName) ){
				honorName.text = card.honorName;
				honorName.gameObject.SetActive(true);
			}
            charaName.text    = card.cardName;
            charaLevel.text   = card.level.ToString();
			jobIcon.Initialize(card.jobId);
            className.text    = job.jobName;
			jobRankStars.Refresh(card.jobRank,card.maxJobRank);
			if( job.priceItemQuantity > 1 ){
				itemName.text  = job.priceItemName + " x" + job.priceItemQuantity;
			}else{
				itemName.text  = job.priceItemName;
			}

			lwfpx_stamp = _lwf;
        }


		public IEnumerator AnimateApproval()
		{
			var isDone = false;

			UIsetActive(true);
			lwfpx_stamp.gameObject.transform.SetParent(stampLwfRoot);
			lwfpx_stamp.gameObject.GetComponentInChildren<RectTransform>(true).anchoredPosition3D = Vector3.zero;
			lwfpx_stamp.GoToAndPlay(3);
			lwfpx_stamp.gameObject.SetActive(true);
			Movie mc = lwfpx_stamp.getLWFMovie();
			mc.SetAlpha(1);
			// Runs on every frame: the stamp sound plays on frame 13, and from frame 20 on the
			// movie stops and the flag ends the wait loop below.
			mc.AddEventHandler("enterFrame", delegate (Movie m)
			{
				if (m.currentFrame == 13)
				{
					Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.STAMP);
				}
				if (m.currentFrame >= 20)
				{
					isDone = true;
					m.Stop();
				}
			});

			while (!isDone) yield return null;
		}

		public float alpha
		{
			get { return GetComponent<CanvasGroup>().alpha; }
			set { GetComponent<CanvasGroup>().alpha = value; }
		}
		public void UIsetActive(bool _isActive){
			UIpartsRoot.SetActive(_isActive);
		}
    }
}
