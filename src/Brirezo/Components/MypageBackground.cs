/*
 * Loads the my-page background sprite from an asset bundle chosen by the user's looks level,
 * optionally swapped for an event variant, and raises ClickEvent when the background is clicked.
 */
namespace Brirezo.Components
{
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using Or.Serialization;
	using Brirezo.Core;
	using Brirezo.Helpers;
	using Brirezo.Commands;
	using Brirezo.Services;
	using Brirezo.Models;

	[RequireComponent(typeof(Image), typeof(Button))]
	public class MypageBackground : MonoBehaviour
	{
		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event System.Action ClickEvent = () => {/** no action */};

		private UserStatus m_status;
		private Image m_image;

		public void setUserStatus(UserStatus st){
			m_status = st;
		}

		private Image image
		{
			get { return (m_image != null) ? m_image : (m_image = GetComponent<Image>()); }
		}

		private void Start()
		{
			GetComponent<Button>().OnClickAsObservable().Subscribe(_ => ClickEvent());
		}

		public Coroutine LoadWait(JsonCollection _eventLooks = null)
		{

			return StartCoroutine(InnerLoad(_eventLooks));
		}

		private IEnumerator InnerLoad(JsonCollection _eventLooks = null)
		{
			var key = "bg_mypage";

			if(EventHelper.enableEvent && _eventLooks != null)
			{
				// The event variant comes from the row whose object_name is "backgroundImage"; its
				// replacement_name is appended to the key.
				var row = (JsonDictionary)_eventLooks?.Find(i => (string)i["object_name"] == "backgroundImage");
				if(row != null)
				{
					key = string.Format("bg_mypage_{0}", row["replacement_name"]);
				}
			}

			var looksLevel = Or.DI.Container.Get<UserService>().status.looksLevel;
			// Example: key "bg_mypage" and looks level 3 give "bg_mypage_03" and uri
			// "MypageBackground/bg_mypage_03/bg_mypage_03.png"; the bundle path is the uri up to
			// its last slash, "MypageBackground/bg_mypage_03".
			var filename   = string.Format("{0}_{1:00}", key, looksLevel);
			var uri        = string.Format("MypageBackground/{0}/{0}.png", filename);
			var req        = new ParallelRequest();

			req.LoadBundleAsync(uri.Substring(0, uri.LastIndexOf("/")), null, false);
			yield return req.RequestWait();

			var loader = Or.DI.Container.Get<AssetLoadService>();
			// The sprite is read only after RequestWait, once the bundle has been loaded.
			image.sprite = loader.LoadBundleAsset<Sprite>(uri);
		}

		private bool CheckItemSoundTrack()
		{
			return (m_status != null && m_status.HasEffect(501));
		}
	}
}
