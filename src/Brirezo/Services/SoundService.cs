/*
 * Owns the Bgm, Se and Voice players and decides which background-music keys to load.
 * InitializeBGM picks one preset key array. InitializeBGMList loads, through Bgm.LoadWait, only
 * the keys missing from m_InitializedBGMList and then records them, so overlapping presets load
 * each key once until resetInitializedBGMList clears the record. InitializeBGM, InitializeSE,
 * AddBGM and AddEventBGM return at once when the user settings service reports mute. The loadBGM
 * family instead fetches asset bundles through ParallelRequest, choosing the event or the regular
 * folder with isEventBGM. ChangeEventKey maps numeric event ids to event music keys.
 */
namespace Brirezo.Services
{
	using Or.DI;
	using System.Collections.Generic;
	using System.Collections;
	using Brirezo.Sound;
	using Brirezo.Types;

	public class SoundService : Brirezo.Core.IService
	{
		/// <summary>
		/// The constructor creates the three players, and no other code assigns them, so the
		/// properties always return the same instances.
		/// </summary>
		private Bgm m_bgm;
        private Se m_se;
        private Voice m_voice;
        /// <summary>
        /// Holds whatever setBgmName last stored. The default argument stores an empty string.
        /// </summary>
        private string m_bgmName;
		private bool m_mute;

		/// <summary>
		/// Keys already loaded through InitializeBGMList, which isInitialized searches. loadBGM and
		/// loadEventBGM add nothing here; loadBGMs records keys only through its final
		/// InitializeBGMList call.
		/// </summary>
		private List<string> m_InitializedBGMList = new List<string>();

		/// <summary>
		/// The full key list, used by both the BGM_ALL and the MUTE presets.
		/// </summary>
		static readonly string[] BGM = new string[]{
			"BrirezoGirls_OP_Mix_Inst",//キャラクター一覧-ムービーが始まる前-BGM
			"battle1",//通常クエストバトル(デフォルト)
			"battle2",//クイズ クエストバトル戦
			"battle3",//冒険クエスト戦〜なにかとコードネーム戦入り
			"battle4",//大ボス戦
			"battlefield",//戦場バトル・ランキングバトル戦
			"maintheme",//ロビー画面
			"map",//マップ画面
			"quest1",//クエストタップ
			"quest2",//クイズタップ
			"quest3",//冒険タップ
			"quest_result",//クエスト戦リザルト
			"scenario1",//変身画面・召喚成功
			"scenario2",//Web広告
			"story",//キャラクター一覧-ムービー時のバックグラウンド-BGM
			"off",//off
			"xmas",//イベント-クリスマス
			"BrirezoGirls_OP_Mix",//オープニングムービーで使用
			"magicschool",//イベント-魔法学校
			"summer",//イベント-夏
			"onsen",//イベント-温泉
			"candle",//イベント-キャンドル
			"conversation",//冒険クエスト-会話パート
			"alice_world2017",//不思議の国
			"Shine_Mix_Inst",//Shineの曲の短いループ
			"Shine_Mix_ShortVer",//Shineの曲の長いループ
			"battle5",//dungeonでarenaから派生したbgm battle敵死亡時降りまたbattleへ
			"dungeon_top"//dungeon_startを通しで聞いてから次の曲へ、enemyがいる時はbattle、いない時は勝利の瞬間からこのトップへ
		};
		static readonly string[] BGM_TUTORIAL = new string[]{"battle1","quest1","maintheme","off"};
		/// <summary>
		/// Presets overlap, and InitializeBGMList skips recorded keys. After TUTORIAL, a COMMON
		/// call loads only quest_result and scenario1.
		/// </summary>
		static readonly string[] BGM_COMMON = new string[]{"battle1","quest1","quest_result","scenario1","maintheme","off"};
		static readonly string[] BGM_QuestMap = new string[]{"map","story"};
        static readonly string[] BGM_CharacterStory = new string[] { "story" };
		static readonly string[] BGM_BattleField = new string[]{"battle2", "battle3", "battlefield", "quest_result"};
		static readonly string[] BGM_LargeBoss = new string[]{"battle4", "quest_result","map"};
		static readonly string[] BGM_Transmigrate = new string[]{"scenario1"};
        static readonly string[] BGM_Gacha = new string[] { "story", "maintheme" };
        static readonly string[] BGM_Dungeon = new string[]{"battle5", "battle2", "dungeon_top"};

        public void resetInitializedBGMList()
        {
            // The record becomes empty, so the next InitializeBGMList call loads every requested
            // key again.
            m_InitializedBGMList = null;
            m_InitializedBGMList = new List<string>();
        }


        //BGMの初期化対象
        public enum BGM_Iitialize_params
        {
            BGM_ALL,
            TUTORIAL,
            COMMON,
            QUEST_MAP,
            CHARACTER_STORY,
            BATTLE_FIELD,
            LARGE_BOSS,
            TRANSMIGRATE,
            GACHA,
            DUNGEON,
            /// <summary>
            /// Despite its name, MUTE selects the full BGM list exactly as BGM_ALL does. Skipping
            /// playback depends on the user setting, not on this value.
            /// </summary>
            MUTE
        };


        public Bgm Bgm
        {
			get { return m_bgm; }
		}

        public Se Se
        {
			get { return m_se; }
		}

        public Voice Voice
        {
			get { return m_voice; }
		}

        public string BgmName
        {
            get { return m_bgmName; }
        }

        public void setBgmName(string keyName = "")
        {
            m_bgmName = keyName;
        }
		public bool Mute
		{
			get{ return m_mute; }
			// The chained assignment gives the same value to all three players and to the field.
			// The getter returns the field, not the players' own state.
			set{ Voice.Mute = Se.Mute = Bgm.Mute = m_mute = value; }
		}

		public SoundService() {
			m_bgm = new Bgm();
			m_se = new Se();
			m_voice = new Voice();
			m_mute = false;
		}

        //TOPのBGM格納-OPの時
        private string m_topPageBGM = string.Empty;

        public string getTopPageBGM()
        {
            return m_topPageBGM;
        }

        public void setTopPageBGM(string keyName = "")
        {
            //OPから進んで来た時（引数が入っている時）BGMを入れ替える
            if (keyName != string.Empty)
            {
                // A non-empty key replaces the stored top-page music, while an empty one resets it
                // to maintheme instead of keeping the previous value.
                m_topPageBGM = keyName;
            }
            else
            {
                m_topPageBGM = "maintheme";
            }
        }

		//BGMを呼ばれた時
		//_params:BGMの読み込みパターン[全部入り、チュートリアル、よく使用する曲、リザルト演出不要画面のリザルト曲]
		public IEnumerator InitializeBGM(BGM_Iitialize_params _params = SoundService.BGM_Iitialize_params.BGM_ALL)
		{
			//ユーザー設定がミュートの場合は処理を抜ける
			if (Container.Get<UserSettingsService> ().mute)
			{
				// Returning here also leaves m_InitializedBGMList unchanged, so a later call made
				// after unmuting still loads the preset.
				yield break;
			}

			switch (_params)
			{
			case BGM_Iitialize_params.BGM_ALL: //通常の呼び出し
				yield return InitializeBGMList(BGM);
				break;

			case BGM_Iitialize_params.TUTORIAL: //チュートリアル時のBGM読み込み
				yield return InitializeBGMList(BGM_TUTORIAL);
				break;

			case BGM_Iitialize_params.COMMON://よく使うBGM
				yield return InitializeBGMList(BGM_COMMON);
				break;

            case BGM_Iitialize_params.QUEST_MAP://クエストマップ呼び出し時のBGM
                yield return InitializeBGMList(BGM_QuestMap);
                break;

            case BGM_Iitialize_params.CHARACTER_STORY://キャラクターストーリー時のBGM
                yield return InitializeBGMList(BGM_CharacterStory);
                break;

			case BGM_Iitialize_params.BATTLE_FIELD://戦場バトル	＆　リベンジバトルミッション決着時に使用
				yield return InitializeBGMList(BGM_BattleField);
				break;

			case BGM_Iitialize_params.LARGE_BOSS://大ボス戦
				yield return InitializeBGMList(BGM_LargeBoss);
				break;

			case BGM_Iitialize_params.TRANSMIGRATE://転身演出　召喚演出時に使用
				yield return InitializeBGMList(BGM_Transmigrate);
				break;

            case BGM_Iitialize_params.GACHA://ガチャ時のBGM
                yield return InitializeBGMList(BGM_Gacha);
                break;
            case BGM_Iitialize_params.DUNGEON:
                yield return InitializeBGMList(BGM_Dungeon);
                break;

            case BGM_Iitialize_params.MUTE:
                yield return InitializeBGMList(BGM);
                break;

			// Values outside the enum load nothing.
			default:
				yield break;
			}
		}
		
		//リストを比較して、読み込むBGMの取捨選択
		public IEnumerator InitializeBGMList(string[] _keyList)
		{

			// Only the recorded list is checked, not the request itself, so a key repeated in
			// _keyList is passed to LoadWait and recorded once per occurrence.
			List<string> newKeyList = new List<string>();

			foreach(string SeachStr in _keyList)
			{
				bool isSeted = false;

				foreach(string tmpStr in m_InitializedBGMList)
				{
					if(SeachStr == tmpStr)
						isSeted = true;
				}

				//作成したリストにBGMが無い場合のみ、追加
				if(!isSeted)
				{
					newKeyList.Add(SeachStr);
				}
			}

			if(newKeyList.Count > 0) //追加する必要がある時
			{
				// Nothing is loaded when every requested key is already recorded.
				string[] _newKeys = newKeyList.ToArray();

				//作成したリストに無いBGMの読み込み
				yield return Bgm.LoadWait(_newKeys);

				//データ再度読み込みが行われたら、リストに格納
				foreach(string setStr in _newKeys)
				{
					// Keys are recorded after the LoadWait coroutine finishes, and the record does
					// not depend on its result.
					m_InitializedBGMList.Add(setStr);
				}
			}
		}

		//新規BGMが己のリストにあるかを調べる
		private bool isInitialized(string _key)
		{
			// Linear scan with exact string equality that stops at the first match.
			bool result = false;

			foreach(string list_key in m_InitializedBGMList)
			{
				//引数のBGMキーと既存リスト内のBGMキーが一致したらTrue
				if(list_key == _key)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		//SEの読み込みを行う
        public IEnumerator InitializeSE()
        {
			//ユーザー設定がミュートの場合は処理を抜ける
			if (Container.Get<UserSettingsService> ().mute)
			{
				yield break;
			}

            // The SE keys come from SystemSoundType.GetKeys.
            yield return Se.LoadWait(SystemSoundType.GetKeys());
        }

        public IEnumerator InitializeDungeonSE()
        {
            // Unlike InitializeSE, this does not check the user's mute setting before loading the
            // dungeon SE keys.
            yield return Se.LoadWait(SystemSoundType.GetKeys_Dungeon());
        }

        //指定したBGMを追加で読み込む　（ブロック体）
        public IEnumerator AddBGM(string _key = "")
        {
			//ユーザー設定がミュートの場合は処理を抜ける
			if (Container.Get<UserSettingsService> ().mute)
			{
				yield break;
			}

            // The key goes straight to LoadWait, including the empty default, and it is not
            // recorded.
            yield return Bgm.LoadWait(_key);
        }

        //共通のBGM配列取得用
        public string[] getBGM_COMMON()
        {
            return BGM_COMMON;
        }

        //イベント時マスタを持っていればそのBGMを読込み 
		public IEnumerator AddEventBGM(int _id)
        {
			//ユーザー設定がミュートの場合は処理を抜ける
			if (Container.Get<UserSettingsService> ().mute)
			{
				yield break;
			}

			int NowEventMainID = _id;
            // Id 0 and ids unknown to ChangeEventKey load nothing. For example, 16102801 maps to
            // onsen, and that key is loaded.
            if (NowEventMainID != 0)
            {
                string key = string.Empty;
                key = ChangeEventKey(NowEventMainID.ToString());
				if (key != string.Empty)
				{
                    yield return Bgm.LoadWait(key);
                }
            }
        }

        //候補のBGMの読み込み
        public IEnumerator loadEventBGM(string _key = "")
        {
            string key = string.Empty;
            // The key may be either an event id or an event music name. "15121101" becomes xmas
            // through ChangeEventKey, while "xmas" maps to nothing there but passes isEventBGM and
            // is used as it is.
            key = ChangeEventKey(_key);
            if (_key != string.Empty)
            {
                // The recorded-keys check uses the argument, not the mapped key, so an id string
                // never matches a recorded music name.
                if (isInitialized(_key))
                {
                    yield break;
                }

                //イベントBGMか調べる
                if (isEventBGM(_key))
                {
                    key = _key;
                }

                if (key != string.Empty)
                {
                    // Each bundle load follows the same steps: load the index, queue the bundle
                    // path, send the request, then poll isDone once per frame.
                    var req = new ParallelRequest();
                    req.LoadIndex();
                    req.LoadBundleAsync("Sounds/BGMEvent/" + key);
                    req.Request();
                    while (!req.isDone)
                    {
                        yield return null;
                    }

                }

            }

            yield break;
        }

        //キーから、BGMファイルを読み込む
        public IEnumerator loadBGM(string _key = "")
        {
            // An empty key returns without loading anything.
            if (_key != string.Empty)
            {
                //イニシャライズ済みのBGM場データがある時返す
                if (isInitialized(_key))
                {
                    yield break;
                }

                //BGMなのか、イベントBGMなのかを確認
                string bundlePath = string.Empty;
                // Event keys load from the BGMEvent folder and every other key from the BGM
                // folder.
                if (isEventBGM(_key))
                {
                    bundlePath = "Sounds/BGMEvent/";
                }
                else
                {
                    bundlePath = "Sounds/BGM/";
                }


                var req = new ParallelRequest();
                req.LoadIndex();
                req.LoadBundleAsync(bundlePath + _key);
                req.Request();
                while (!req.isDone)
                {
                    yield return null;
                }

            }

            yield break;
        }

        /// <summary>
        /// Loads the whole regular folder, then the whole event folder once the first request is
        /// done. Nothing is recorded as initialized.
        /// </summary>
        public IEnumerator loadBGMALL()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("Sounds/BGM");
            req.Request();
            while (!req.isDone)
            {
                yield return null;
            }

            var req2 = new ParallelRequest();
            req2.LoadIndex();
            req2.LoadBundleAsync("Sounds/BGMEvent");
            req2.Request();
            while (!req2.isDone)
            {
                yield return null;
            }


            yield break;
        }

        //キーから、BGMファイルを読み込む
        public IEnumerator loadBGMs(string[] _keys = null)
        {
            // A null array returns at once, before the InitializeBGMList call at the end is
            // reached.
            if(_keys == null)
            {
                yield break;
            }

            foreach (string _key in _keys)
            {
                // Empty entries and keys that are already recorded are skipped for the bundle step
                // only.
                if (_key != string.Empty)
                {
                    //イニシャライズ済みのBGM場データがある時返す
                    if (isInitialized(_key))
                    {
                        continue;
                    }

                    //BGMなのか、イベントBGMなのかを確認
                    string bundlePath = string.Empty;
                    if (isEventBGM(_key))
                    {
                        bundlePath = "Sounds/BGMEvent/";
                    }
                    else
                    {
                        bundlePath = "Sounds/BGM/";
                    }

                    var req = new ParallelRequest();
                    req.LoadIndex();
                    req.LoadBundleAsync(bundlePath + _key);
                    req.Request();
                    while (!req.isDone)
                    {
                        yield return null;
                    }

                }
            }

            // The full key array, empty entries included, then goes through InitializeBGMList,
            // which loads the unrecorded keys with Bgm.LoadWait and records them.
            yield return InitializeBGMList(_keys);
            yield break;
        }

        //引数のキーから、イベントに使用するキーかを調べる
        public bool isEventBGM(string _key)
        {
            // This exact, case-sensitive list decides the BGMEvent folder. Every other key,
            // including any unknown one, is treated as regular music.
            bool result = false;
            switch (_key)
            {
                case "xmas":
                case "magicschool":
                case "summer":
                case "BrirezoGirls_OP_Mix":
                case "BrirezoGirls_OP_Mix_Inst":
                case "onsen":
                case "candle":
                case "conversation":
                case "alice_world2017":
                case "Shine_Mix_Inst":
                case "Shine_Mix_ShortVer":
                case "battle5":
                case "dungeon_top":
                    result = true;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        
        //curStr=クリスマスなら => 15121101 以下略
        private string ChangeEventKey(string _idStr)
        {
            // Unmapped ids give an empty string, which callers treat as nothing to load. Two
            // different ids map to summer.
            string result = string.Empty;

            switch (_idStr)
            {

                case "15121101":
                    result = "xmas";
                    break;

                case "16042201":
                    result = "magicschool";
                    break;

                case "16072901":
                    result = "summer";
                    break;

                case "16102801":
                    result = "onsen"; //温泉BGM
                    break;

                case "16120901":
                    result = "candle";//キャンドルBGM
                    break;

                case "17022401":
                    result = "alice_world2017";
                    break;

                case "17072801":
                    result = "summer";
                    break;

                default:
                    break;
            }

            return result;
        }
    }
}
