/*
 * Decides from the user's status whether the event menu should appear and which event IDs it
 * shows, and reads per-event badge flags. enableEvent and getNowEventMainIDs test the same three
 * conditions, so for the same status enableEvent is false exactly when getNowEventMainIDs returns
 * null.
 */
using UnityEngine;
using System.Collections.Generic;
using Brirezo.Services;
using Brirezo.Models;
using Or.DI;
using Or.Serialization;
using System.Linq;

namespace Brirezo.Helpers
{
	/// <summary>
	/// イベントヘルパークラス
	/// </summary>
	public class EventHelper
    {

        public static int[] giftIds = new int[] { 15021401, 15021402, 15121101, 16012901, 16012902, 17021001, 17021002 };       

        // バレンタインチョコレートイベント 
        // プレゼントボックスに表示されるアイコンのItemIDを列挙

        /// <summary>
        /// イベント有効判定
        /// </summary>
        /// <returns></returns>
        public static bool enableEvent {
			get {
				var eventList = Container.Get<UserService>().status.events;
                var eventSwf =  Container.Get<UserService>().status.eventSWF;

                TutorialService tutorialService = Container.Get<TutorialService>();
                // リストが空 or チュートリアル中 だったらメニューボタンを消す
                if (eventList.Count == 0 || tutorialService.already || eventSwf == null)
                    return false;

                return true;
			}
		}
        /// <summary>
        /// Eventバッジを返す
        /// </summary>
        /// <param name="_id"></param>
        /// <returns></returns>
        public static bool isEventBadge(int _id)
        {
            bool result = false;
            var eventBad = Container.Get<UserService>().status.eventBadge;
            // An ID of 0 never has a badge; other IDs are looked up by their decimal string, e.g.
            // 42 under "42", and a missing key gives false.
            if (_id != 0 && eventBad.ContainsKey(_id.ToString()))
            {
                result = (bool)eventBad[_id.ToString()];
            }
            
            return result;
        }

		/// <summary>
		/// メニューボタンを返す
		/// </summary>
		/// <returns></returns>
		public static List<int> getNowEventMainIDs()
		{
			var eventList = Container.Get<UserService>().status.events;
			var eventSwf = Container.Get<UserService>().status.eventSWF;

			TutorialService tutorialService = Container.Get<TutorialService>();

            // リストが空 or チュートリアル中 だったらメニューボタンを消す
            if ( eventList.Count == 0 || tutorialService.already || eventSwf == null)
			{
				return null;
			}
			else
			{
				// リターン用関数
				List<int> imgListFormat = new List<int> ();

				if (eventList != null)
				{       // スクリプトからメニューボタンを読み取る
					var eventIds = eventList.Select ((JsonObject a) => (string) a).ToList ();
					var imgkey = string.Empty;

					foreach (var key in eventIds)
					{
						imgkey = key;

						// Only events that also have an eventSWF entry are kept, in the order of
						// the events list; each ID is remapped before being parsed, and int.Parse
						// throws on a non-numeric ID.
						if (eventSwf.ContainsKey (imgkey)) {
							
							imgkey = check_past_event (imgkey);
							
							imgListFormat.Add(int.Parse(imgkey));
						}
					}
                }

				return imgListFormat;
			}
		}

		/// <summary>
		/// 過去イベントのIDに読み替える
		/// </summary>
		/// <returns></returns>
		private static string check_past_event(string eventID)
        {
			// Exactly one event ID is rewritten to a past event's ID; every other ID is returned
			// unchanged.
			switch (eventID) {
				case "17100601": return "16102801";
				default:
					break;
			}
			return eventID;
		}
    }
}
