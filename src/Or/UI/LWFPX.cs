/*
 * Loads an LWF file into the sibling LWFPlayer, attaches one movie clip and drives its playback
 * from coroutines chosen by playType. Init must run first: it caches the player, loads the file
 * and, when IsAutoPlay is set, starts playback. MovieStart dispatches to a per-type starter that
 * restarts its named coroutine. Most of the coroutines poll the movie every frame, firing
 * frame-triggered sounds and a one-shot checkpoint event, and on completion may raise
 * FinalizeEvent and destroy the GameObject. Coroutines are started and stopped by string, so the
 * method names double as those strings.
 */
using UnityEngine;
using System.Collections;
using LWF;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;


namespace Or.UI
{
	//LWFPX
	//アニメを「AddComponent」と「コード」から一発で行えるスクリプト
	//また、手動でLWF作成したRootと差し替えられそう

	public class LWFPX : MonoBehaviour
	{
		//LWFのラッパー使用する上でのEnum定義
		public enum LWF_Shaders
		{
			LWF,//LWFデフォルトシェーダー指定
			LWF_Add,//加算シェーダー
		}

		//再生タイプ
		public enum LWF_PlayType
		{
			Play,//ループ_無し
			Play_Stop,//ループ_無し_最終フレーム止める
			Play_loop,//ループ_有り
			play_chain,//各フレーム毎にMC名称が入ったArrayを指定して、再生終わり次第に次のMCを再生（デバッグ用）
			play_EndAction,//ループ_無し。再生完了後にイベント発火
		}

		//LWF参照
		LWF.Movie m_movie;
		LWFPlayer m_Player;

		//LWF数値
		public LWF_Shaders ShaderType = LWF_Shaders.LWF;
		public string LWFRootPath;//LWFのRootPath
		public string LWFfile;//LWF名
		public string MovieClip;//MC名
		public int StartFrame;//再生開始位置先頭のフレーム数 0 または 1 で再生、それ以外は再生開始位置として処理する。

		public bool IsAutoPlay;//自動開始する場合、チェック
		public LWF_PlayType playType;//再生タイプ

		//ループ用パラメータ
		public int LoopTurnFrame;
		public int LoopGotoFrame;
		public int LoopCountLimit;//ループ回数 0 の時は無限ループ
		//連続再生
		public string[] ChainMC;
		//再生終わり次第にオブジェクト消去
		public bool IsAutoDelete;

		bool m_isPlay = false;
		int m_loopCount = 0;	//ループチェック用	
		int m_ChainCount = 0;	//連続再生チェック用
		public float StartWaitTime = 0f;//待機して再生を開始する秒数

		int m_CheckPointFrame = 0;//チェックポイント

		/// <summary>
		/// m_SoundIndex walks OnSoundFrames in array order, and the sound code arrays are indexed
		/// in parallel with it, one cue per entry.
		/// </summary>
		int m_SoundIndex = 0;
		int m_SoundIndexLimit = 0;
		int[] OnSoundFrames;
		SystemSoundType.Codes[] OnPlaySounds;
		SystemSoundType.CodesDungeon[] OnPlaySoundsDungeonSE;

		//終了時
		public event System.Action<string> FinalizeEvent;

		//チェックポイントで通過させたい時
		public event System.Action<string> CheckPointEvent;
		
		
		//LWFMovieを取得
		public Movie getLWFMovie()
		{
			return m_movie;
		}
		
		//Chain再生用のMC名を設定
		public void setChainMC(string[] _mcNames)
		{
			ChainMC = _mcNames;
		}

		//終了時に破棄するかどうかを変更
		public void setIsAutoDelete(bool isAutoDelete)
		{
			this.IsAutoDelete = isAutoDelete;
		}


		//開始できるまでに再生を大気する秒数を設定
		public void setStartWaitTime(float time)
		{
			StartWaitTime = time;
		}

		//LWFPlayer取得して設定
		private void setLWFPlayer()
		{
			m_Player = this.gameObject.GetComponent<LWFPlayer>();
		}

		//LWFPlayer取得
		public LWFPlayer getLWFPlayer()
		{
			return m_Player;
		}

		//シェーダー名称取得
		private string getLWFShaderName()
		{
			// Maps the enum to the shader name passed to LWFPlayer.Load; other values fall back to
			// "LWF".
			if(ShaderType == LWF_Shaders.LWF) { return "LWF"; }
			else if(ShaderType == LWF_Shaders.LWF_Add) { return "LWF Add"; }
			else { return "LWF"; }
		}

		//LWFのフルパス取得
		private string getLWFPathName()
		{
			string _p = string.Empty ;
			// Root "Anim/" and file "Title" give "Anim/Title.lwfdata/Title", so the root must end
			// with its own separator.
			_p = LWFRootPath + LWFfile + ".lwfdata/" + LWFfile;
			return _p;
		}

		//LWF名を設定
		public void setLWFfileName(string _LWFfile="")
		{
			// An empty argument keeps the current name; null differs from string.Empty and is
			// assigned.
			if(_LWFfile != string.Empty){ LWFfile = _LWFfile; }
		}

		//MC名を設定
		public void setMovieClipName(string _MCname="")
		{
			if(_MCname != string.Empty){ MovieClip = _MCname; }
			
		}

		//MCのトータルフレーム数を取得
		public int getTotalFrame()
		{
			if(m_movie != null){ return m_movie.totalFrames; }
			return 0;
		}

		//MCの現在の再生位置を取得
		public int getCurrentFrame()
		{
			if(m_movie != null){ return m_movie.currentFrame; }
			return 0;
		}

		//MCが最後まで再生され終わったかどうか
		public bool isFinish()
		{
			if(m_movie != null)
			{
				// Finished means currentFrame has reached totalFrames; with no movie the answer is
				// false.
				if(getTotalFrame() <= getCurrentFrame()) { return true; }
				return false;
			}
			return false;
			
		}



		//////-----------------------------------------////



		//ロード
		void Load()
		{
			// Always uses the combined mesh renderer regardless of the player's useRendererType.
			getLWFPlayer().Load(getLWFPathName(),LWFRendererType.CombinedMeshRenderer, getLWFShaderName());

			// With an empty MovieClip nothing is attached and m_movie stays null, so the play
			// starters return early. Otherwise the player is disabled so its Update does not run
			// until Play enables it again.
			if(MovieClip != string.Empty)
			{
				getLWFPlayer().autoAttachLinkageName = MovieClip;
				m_movie = getLWFPlayer().AttachMovie(MovieClip);
				getLWFPlayer().enabled = false;
			}
		}
		
		//再生モード変更
		public void ChangeMC(int _index)
		{
			// Detaches the current clip from the root before attaching ChainMC[_index] and
			// starting it with the current playType. MovieClip is updated so later events report
			// the new clip's name. _index must lie inside ChainMC.
			if(ChainMC.Length > 0)//0以上に指定のMC名がある時にチェンジ
			{
				if(m_movie != null){ m_movie.Stop(); getLWFPlayer().lwf._root.DetachMovie(m_movie); }
				getLWFPlayer().autoAttachLinkageName = ChainMC[_index];
				m_movie = getLWFPlayer().AttachMovie(ChainMC[_index]);
				MovieClip = ChainMC[_index];
				MovieStart();
			}
		}

		//LWFスクリプト初期化
		public void Init()
		{
			// Order matters: Load reads the cached player, and AutoMovieStart needs the attached
			// clip because the starters return when m_movie is null.
			setLWFPlayer();
			Load();
			AutoMovieStart();
		}

		//LWFオブジェクト削除
		public void Delete()
		{
			// Stops every playback coroutine by name, then destroys the whole GameObject, not only
			// this component.
			if(m_movie != null){ m_movie = null; }
			if(m_Player != null){ m_Player = null; }
			AllStop();
			Destroy(this.gameObject);

		}

		//移動をすべて止める
		void AllStop()
		{
			// StopCoroutine with a string affects only coroutines started with the matching
			// string, as all of these are.
			this.StopCoroutine("PlayLoop");
			this.StopCoroutine("PlayStop");
			this.StopCoroutine("PlayChain");
			this.StopCoroutine("PlayEndAction");
		}

		//初期化時IsAutoPlay がTrueの時は再生モードに関係なく開始位置から最後まで再生
		void AutoMovieStart()
		{
			if(IsAutoPlay)
			{
				MovieStart();
			}
		}

		//再生を始める
		void MovieStart()
		{
			// Except for Play, which still enables the player, each starter returns without
			// playing when no movie is attached.
			switch(playType)
			{
				case LWF_PlayType.Play:
					Play();
					break;
				case LWF_PlayType.Play_Stop:
					PlayStopInit();
					break;
				case LWF_PlayType.Play_loop:
					PlayLoop_Init();
					break;
				case LWF_PlayType.play_chain:
					PlayChain_Init();
					break;
				case LWF_PlayType.play_EndAction:
					PlayEndAction_Init();
					break;
			}
		}


		//再生終了後に、オブジェクトを削除する設定されてる場合
		void AutoDelete()
		{
			// Without IsAutoDelete the object remains in the scene after playback ends.
			if(IsAutoDelete)
			{
				if(m_movie != null){ m_movie = null; }
				if(m_Player != null){ m_Player = null; }
				Destroy(this.gameObject);
			}
		}


		//再生1_最終フレーム維持
		public void Play(string GotoAndPlayLabel="")
		{
			// StartFrame 0 or below becomes 1, and 1 leaves the movie where it is. A label takes
			// precedence over StartFrame. A StartFrame at or past totalFrames is clamped and
			// written back, so 120 on a 100-frame clip jumps to 99 now and on later plays.
			getLWFPlayer().enabled = true;
			m_isPlay = true;
			if(m_movie==null) { return; }
			if(StartFrame <= 0){ StartFrame = 1; }

			if(GotoAndPlayLabel != string.Empty)
			{
				m_movie.GotoAndPlay(GotoAndPlayLabel); return;
			}
			else
			{
				if(StartFrame > 1)
				{
					if(StartFrame >= m_movie.totalFrames) { StartFrame = m_movie.totalFrames-1; }
					m_movie.GotoAndPlay(StartFrame); return;
				}
			}
		}

		// 特定のフレームから、再生
		public void GoToAndPlay(int _StartFrame = 1)
		{
			getLWFPlayer().enabled = true;
			m_isPlay = true;
			if(m_movie == null) return;

			if(_StartFrame <= 0){ _StartFrame = 1; }

			// Same clamping as Play but on the argument only: 0 plays from 1, and 150 on a
			// 100-frame clip plays from 99.
			if(_StartFrame >= m_movie.totalFrames){ _StartFrame = m_movie.totalFrames-1; }
			m_movie.GotoAndPlay(_StartFrame);
		}

		
		//再生2_最終フレーム停止
		public void PlayStopInit(string GotoAndPlayLabel="")
		{
			if(m_movie==null) { return; }

			// Stopping first keeps a single PlayStop coroutine polling at a time.
			this.StopCoroutine("PlayStop");
			this.StartCoroutine("PlayStop", GotoAndPlayLabel);
		}
		
		//再生2_最終フレーム停止の再生処理
		private IEnumerator PlayStop(string GotoAndPlayLabel="")
		{
			// The delay is read when the coroutine starts, so a later setStartWaitTime call does
			// not change a wait already running.
			yield return new WaitForSeconds(StartWaitTime);
			Play(GotoAndPlayLabel);
			while(m_isPlay)
			{
				// Reaching the last frame stops playback; sounds and the checkpoint are not
				// checked on that final polled frame.
				if(m_movie.currentFrame >= m_movie.totalFrames)
				{
					m_isPlay = false;
					m_movie.Stop();
				}
				else
				{
					CheckAndPlaySound();
					CheckPoint();
				}

				yield return null;
			}
			
			PlayStop_Finalize();
			yield return null;
		}

		//再生2_終了処理
		void PlayStop_Finalize()
		{
			this.StopCoroutine("PlayStop");
			AutoDelete();
		}




		//再生3_ループ設定
		void PlayLoop_Init()
		{
			if(m_movie==null) { return; }

			// A negative LoopTurnFrame means turning at the last frame.
			if(LoopTurnFrame < 0)//未設定ならTotalFrame
			{
				LoopTurnFrame = this.getTotalFrame();
			}

			// Invalid bounds fall back to a plain Play with no coroutine, so no sounds, checkpoint
			// or auto-delete follow. LoopTurnFrame 0, or LoopGotoFrame 30 with LoopTurnFrame 20,
			// both take this branch.
			if(LoopTurnFrame <= 0 || LoopGotoFrame >= LoopTurnFrame || LoopGotoFrame >= m_movie.totalFrames) 
			{
				Play();
			}
			else
			{
				if(LoopTurnFrame >= m_movie.totalFrames){ LoopTurnFrame = m_movie.totalFrames; }
				m_loopCount = 0;
				this.StopCoroutine("PlayLoop");
				this.StartCoroutine("PlayLoop");
			}
		}
		
		//再生3_ループの再生処理
		private IEnumerator PlayLoop()
		{
			yield return new WaitForSeconds(StartWaitTime);
			Play();
			while(m_isPlay)
			{
				// Each arrival at the turn frame raises the count and jumps back to LoopGotoFrame.
				// With LoopCountLimit 3 the movie stops on its third arrival; 0 or less loops
				// indefinitely.
				if(m_movie.currentFrame >= LoopTurnFrame)
				{
					m_loopCount ++ ;
					if(LoopCountLimit > 0)
					{
						if(m_loopCount >= LoopCountLimit){ m_isPlay = false; m_movie.Stop();break; }
					}
					m_movie.GotoAndPlay(LoopGotoFrame);
				}
				CheckAndPlaySound();
				CheckPoint();
				yield return null;
			}
			
			PlayLoop_Finalize();
			yield return null;
		}
		
		//再生3_終了処理
		void PlayLoop_Finalize()
		{
			this.StopCoroutine("PlayLoop");
			AutoDelete();
		}




		//再生4_次入れ替え
		void PlayChain_Init()
		{
			if(m_movie==null) { return; }

			this.StopCoroutine("PlayChain");
			this.StartCoroutine("PlayChain");
		}

		//再生4_次入れ替え再生処理
		private IEnumerator PlayChain()
		{
			// Unlike the other modes there is no start delay. The clip restarts at frame 1 and
			// then advances one frame per polled frame, so it follows the update rate rather than
			// the clip's own timing. Sounds and the checkpoint are not checked here.
			Play();
			m_movie.GotoAndPlay(1);
			while(m_isPlay)
			{
				if(m_movie.currentFrame >= m_movie.totalFrames)
				{
					// Each time a clip ends, m_ChainCount advances and ChainMC[m_ChainCount-1] is
					// attached. Once the count reaches ChainMC.Length the loop exits and
					// finalization runs.
					if(m_ChainCount >= ChainMC.Length)
					{
						break;
					}
					else
					{
						m_ChainCount ++;
						ChangeMC(m_ChainCount-1);
					}
				}
				else
				{
					m_movie.GotoAndPlay(m_movie.currentFrame+1);
				}

				yield return null;
			}
			
			PlayChain_Finalize();
			yield return null;
		}

		//再生4_終了処理
		void PlayChain_Finalize()
		{
			this.StopCoroutine("PlayChain");
			AutoDelete();
		}





		//再生5_次アニメ
		public void PlayEndAction_Init(string GotoAndPlayLabel="")
		{
			if(m_movie==null) { return; }

			this.StopCoroutine("PlayEndAction");
			// Stopping first keeps a single PlayEndAction coroutine polling at a time.
			this.StartCoroutine("PlayEndAction",GotoAndPlayLabel);
		}

		//再生5_次アニメ処理
		private IEnumerator PlayEndAction(string GotoAndPlayLabel="")
		{
			yield return new WaitForSeconds(StartWaitTime);
			Play(GotoAndPlayLabel);
			while(m_isPlay)
			{
				if(m_movie.currentFrame >= m_movie.totalFrames)
				{
					m_isPlay = false;
					m_movie.Stop();
				}
				else
				{
					CheckAndPlaySound();
					CheckPoint();
				}

				yield return null;
			}
			
			PlayEndAction_Finalize();
			yield return null;
		}
		
		//再生5_終了処理
		void PlayEndAction_Finalize()
		{
			this.StopCoroutine("PlayEndAction");

			//終了時のイベント処理を指定されていたら処理を起動
			if(FinalizeEvent != null)
			{
				// FinalizeEvent is raised only in this mode, with the current clip name, and
				// before auto-delete can destroy the object.
				FinalizeEvent(MovieClip);
			}
			AutoDelete();
		}



		//チェックポイント
		//_frameよりcurrentFrameの方が大きかったら処理をする1回だけ
		public void setCheckPoint_Event(string _eventName = "")
		{
			if(_eventName != string.Empty)
			{
				// Reads m_Player directly, so Init must have run; the frame is looked up from the
				// loaded LWF by event name.
				m_CheckPointFrame = m_Player.lwf.GetEventFrame(_eventName);
			}
		}
		//フレーム数を指定して設定
		public void setCheckPoint_Frame(int _frame=0)
		{
			// Only a positive frame replaces the checkpoint; 0 or below keeps the previous one.
			if(_frame > 0)
			{
				m_CheckPointFrame = _frame;
			}
		}
		//フレーム到達チェック
		private void CheckPoint()
		{
			//チェックポイントが設定されて、かつカレントフレーム >= チェックポイントフレームの時
			if(CheckPointEvent != null && m_CheckPointFrame > 0 &&  m_movie.currentFrame >= m_CheckPointFrame)
			{
				// Fires once: the handlers are cleared after the call and must be added again for
				// another checkpoint. A checkpoint at 30 fires on the first polled frame whose
				// currentFrame is 30 or more, which may be past 30.
				if(CheckPointEvent != null) { CheckPointEvent(MovieClip); }
				CheckPointEvent = null;
			}
		}


		//特定の再生位置で、インスタンスを停止
		public void GotoAndStop(int _frame)
		{
			// Halts every playback coroutine first so none moves the movie away from the requested
			// frame.
			if(m_movie != null){ AllStop(); m_movie.GotoAndStop(_frame);}
		}



		//Sound用
		public void setSounds(int[] _Frames, SystemSoundType.Codes[] _SoundCodes)
		{
			// Restarts the cues from the first entry and clears the dungeon list, so only these
			// codes play.
			m_SoundIndex = 0;
			OnSoundFrames = _Frames;
			OnPlaySounds = _SoundCodes;
			OnPlaySoundsDungeonSE = null;

			if(OnSoundFrames != null){ m_SoundIndexLimit = OnSoundFrames.Length; }
			else { m_SoundIndexLimit = 0; }

		}

		public void setSoundsDungeon(int[] _Frames, SystemSoundType.CodesDungeon[] _SoundCodes)
		{
			// Leaves OnPlaySounds as it is, so if both lists are set, both play at each cue.
			m_SoundIndex = 0;
			OnSoundFrames = _Frames;
			OnPlaySoundsDungeonSE = _SoundCodes;

			if(OnSoundFrames != null){ m_SoundIndexLimit = OnSoundFrames.Length; }
			else { m_SoundIndexLimit = 0; }

		}


		// サウンドチェック
		private void CheckAndPlaySound()
		{
			// At most one cue fires per polled frame, so cues due on the same frame play on
			// consecutive frames. An entry of -1 or below blocks that cue and every later one.
			if(	OnSoundFrames != null && 
			   m_SoundIndexLimit > 0 &&
			   m_SoundIndex < m_SoundIndexLimit && 
			   OnSoundFrames[m_SoundIndex] > -1 &&
			   m_movie.currentFrame >= OnSoundFrames[m_SoundIndex]) 
			{
				if(OnPlaySounds!= null)
				{
					DI.Container.Get<SoundService>().Se.Play(OnPlaySounds[m_SoundIndex],true);
				}
				if(OnPlaySoundsDungeonSE != null)
				{
					DI.Container.Get<SoundService>().Se.PlayDungeonSE(OnPlaySoundsDungeonSE[m_SoundIndex],true);
				}
				m_SoundIndex++;
			}
		}
	}
}
