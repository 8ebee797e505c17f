/*
 * Shows an event chapter button: SetSpecialQuestEvent stores the event info, reads its event_id
 * and loads the character and title sprites from asset bundles by paths built from that id. A null
 * argument leaves everything unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo;
using Brirezo.Services;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Views.Quest
{
	/// <summary>
	/// イベントのチャプターView.
	/// </summary>
	public class EventChapter : MonoBehaviour
	{		
		public Image charaImg;

		public Image titleImg;

		string charaImgPath = "Views/QuestView/button/event/chara/";

		string titleImgPath = "Views/QuestView/button/event/titel/";


		public int eventId { get; private set; }

		public JsonDictionary eventInfo { get; private set; }
		
		void SetEventId(int eId)
		{
			eventId = eId;
		}
		
		void SetEventInfo(JsonDictionary eInfo)
		{
			eventInfo = eInfo;
		}
		
		public void SetSpecialQuestEvent(JsonDictionary eInfo)
		{
			if(eInfo != null)
			{
				SetEventInfo(eInfo);
				SetEventId((int)eventInfo["event_id"]);
				
				// The file name is appended to the stored base path, so event id 12 gives
				// Views/QuestView/button/event/chara/event_chara_12.png.
				charaImgPath += "event_chara_" + eventId + ".png";
				var assetLoadService = Or.DI.Container.Get<AssetLoadService>();
				var sprite = assetLoadService.LoadBundleAsset<Sprite>(charaImgPath);
				SetCharaImg(sprite);
				
				titleImgPath += "event_title_" + eventId + ".png";
				var sprite2 = assetLoadService.LoadBundleAsset<Sprite>(titleImgPath);
				SetTitleImg(sprite2);
			}
		}
		
		void SetCharaImg(Sprite sprite)
		{
			charaImg.sprite = sprite;
		}
		
		void SetTitleImg(Sprite sprite)
		{
			titleImg.sprite = sprite;
		}
	}
}
