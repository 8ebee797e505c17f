/*
 * Chooses and plays the my-page background music. InnerLoad prefers the event track when events
 * are enabled and a name is given, unless the user has effect 501 and has a track of their own
 * set. Otherwise setSoundTrackBGM plays the user's track or "maintheme". Each path loads the file
 * through SoundService first and then sets it as the top-page BGM. setUserStatus must be called
 * before loading for the user's track to count.
 */
namespace Brirezo.Components
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Or.Serialization;
	using Brirezo.Models;
	using Brirezo.Core;
	using Brirezo.Services;
	using Brirezo.Helpers;

	public class MyPageBgm : MonoBehaviour
	{
		private UserStatus m_status;

		public void setUserStatus(UserStatus st){
			m_status = st;
		}
		/// <summary>
		/// Returns the started coroutine so callers can yield on it until the music is loaded and
		/// set.
		/// </summary>
		public Coroutine LoadWait(string _eventLooksBGM = "")
	    {
		    StopCoroutine("InnerLoad");
		    return StartCoroutine(InnerLoad(_eventLooksBGM));
	    }

	    private IEnumerator InnerLoad(string _eventLooksBGM = "")
	    {
			//イベントのBGMがあるかチェック
			if(EventHelper.enableEvent && _eventLooksBGM != string.Empty)
			{
				var rowKey = _eventLooksBGM;

				//サウンドトラックの所持状況を確認したのちミュージックファイルの差し込み。
				if (CheckItemSoundTrack())
				{
					// Only reached when CheckItemSoundTrack is true, which ensures m_status is not
					// null before isSetSoundTrackBGM reads it.
					if(!isSetSoundTrackBGM())
					{
						//サウンドトラック所持かつセットされていないときイベントBGM
						yield return StartCoroutine(setTopPageBGM(rowKey));
						yield break;
					}
				}
				else
				{
					//サウンドトラック非所持のときイベントBGM
					yield return StartCoroutine(setTopPageBGM(rowKey));
					yield break;
				}
			}
			//サウンドトラックの確認、セット
			yield return StartCoroutine(setSoundTrackBGM());
		}


		// メイン画面のBGMを読み込む
		private IEnumerator loadBGMs(string _filename = "")
		{
			// An empty name loads nothing, but setTopPageBGM still passes it on to the sound
			// service.
			if (_filename != string.Empty)
			{
				var BGMs = new string[] { _filename };
				yield return StartCoroutine(Or.DI.Container.Get<SoundService>().loadBGMs(BGMs));
			}
		}


		//サウンドトラック所持の有無チェック
		private bool CheckItemSoundTrack()
		{
			return (m_status != null && m_status.HasEffect(501));
		}

		//サウンドトラックのセット状態でBGMをセット
		private IEnumerator setSoundTrackBGM()
		{
			//サウンドトラックの所持かつ、セット状態の場合
			if (CheckItemSoundTrack() && m_status != null && isSetSoundTrackBGM())
			{
				//サウンドトラック
				yield return StartCoroutine(setTopPageBGM(m_status.bgm));
				yield break;
			}  
			//デフォルトmain_theme
			yield return StartCoroutine(setTopPageBGM("maintheme"));
		}

		//内部処理

		/// <summary>
		/// ユーザステータスにデータがあるかどうか(セットされているか)調べる
		/// </summary>
		/// <returns><c>true</c>, if set sound track BGM was ised, <c>false</c> otherwise.</returns>
		private bool isSetSoundTrackBGM()
		{
			bool isSetBGM = false;

			if(m_status.bgm != string.Empty  && m_status.bgm != null)
			{
				isSetBGM = true;
			}
			return isSetBGM;
		}

		//読み込み		
		private IEnumerator setTopPageBGM(string _name)
		{
			
			//読み込む
			yield return StartCoroutine(loadBGMs(_name));
			//セット・再生
			Or.DI.Container.Get<SoundService>().setTopPageBGM(_name);
		}
	}
}
