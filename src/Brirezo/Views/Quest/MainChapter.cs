/*
 * Sets up one main-quest chapter button from a chapter dictionary. The coming_soon value decides
 * whether the button can be pressed and which title image is lazily loaded, a new or clear badge
 * prefab is attached as a child, and clicks are forwarded through ClickMainChapterEvent with this
 * chapter as the argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Helpers;
using Or.DI;
using Or.UI;
using System;

namespace Brirezo.Views.Quest
{
	/// <summary>
	///   メインのチャプターView.
	/// </summary>
	public class MainChapter : MonoBehaviour
	{
		#region Public Fields
		
		/// <summary>
		/// new Obj
		/// </summary>
		public GameObject newPrefab;
		
		/// <summary>
		/// clear Obj
		/// </summary>
		public GameObject clearPrefab;

		/// <summary>
		/// タイトル
		/// </summary>
		public Image titleImg;
		
		/// <summary>
		/// ボタン
		/// </summary>
		public Button button;
		
		/// <summary>
		/// Copy of button.interactable taken when chapter info was last set.
		/// </summary>
		bool interactableStatus = false;

		public event Action<MainChapter> ClickMainChapterEvent;
		
		#endregion

		#region プロパティ

		/// <summary>
		/// チャプターの情報.
		/// </summary>
		public JsonDictionary chapterInfo { get; private set; }

		#endregion

		/// <summary>
		/// ボタンがインタラティブになっているか
		/// </summary>
		/// <returns><c>true</c>, if interactable status was gotten, <c>false</c> otherwise.</returns>
		public bool getInteractableStatus()
		{
			return interactableStatus;
		}

		/// <summary>
		/// チャプター情報をセットする.
		/// </summary>
		/// <param name="selectChapterInfo">チャプターの情報.</param>
		public void SetChapterInfo(JsonDictionary selectChapterInfo)
		{
			chapterInfo = selectChapterInfo;
			
			// Only a value of exactly 1 counts as coming soon; any other value leaves the button
			// pressable.
			var comingSoonFlag = (int)chapterInfo["coming_soon"] == 1 ? true : false;
			button.interactable = !comingSoonFlag;
			interactableStatus = button.interactable;
			
			titleImg.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetMainQuestTitleImagesPath((int)chapterInfo["chapter_id"],comingSoonFlag));
			
			GameObject obj = null;
			
			// The new flag takes precedence: a new chapter gets only the new badge, other
			// available chapters get the clear badge, and coming-soon chapters get none.
			if ( (int)chapterInfo["new"] == 1 )
			{
				obj = GameObject.Instantiate(newPrefab);
				obj.transform.SetParent(transform, false);
			}
			else if ( (int)chapterInfo["coming_soon"] != 1)
			{
				obj = GameObject.Instantiate(clearPrefab);
				obj.transform.SetParent(transform, false);
			}



			// Clicks reach ClickMainChapterEvent only after chapter info has been set here.
			button.OnClickAsObservable().Subscribe(_ => {
				OnClickMainChapterButton();
			});
		}

		void OnClickMainChapterButton()
		{
			ClickMainChapterEvent(this);
		}
	}
}
