#pragma warning disable 1591
/////////////////////////////////////////////////////////////////////////////////
namespace Brirezo.Types
{
	using System.Collections.Generic;
	using UniLinq;
	/// <summary>
	/// Maps each sound code to the audio asset key that plays it. Several codes share one key, so
	/// changing a key string changes every code mapped to it.
	/// </summary>
	public class SystemSoundType
	{
		/// <summary>
		/// Interface sound codes. Each member needs a matching entry in s_list, or GetKey throws
		/// KeyNotFoundException for it.
		/// </summary>
		public enum Codes
		{
			CLICK                           ,//クリック音
			LARGECLICK                      ,//大きなクリック音
			DECIDE                          ,//決定音
			TABCHANGE                       ,//タブ切替音(2016/02/15現在未使用)
			CANCEL                          ,//キャンセル音
			PAPER_SLIDE                     ,//紙スライド音
			START                           ,//新規スタート音
			BUILDING_LVUP                   ,//施設レベルアップ音
			PRODUCT_MAKE                    ,//創造パネル　創造スタート音
			PRODUCT_FIRE                    ,//創造パネル　火の音
			PRODUCT_SUCCESS                 ,//創造パネル　完成音
			SYNTHESIS_MATERIAL_DROPDOWN     ,//錬成　素材の出現
			SYNTHESIS_MATERIAL_OPEN         ,//錬成　素材の開口
			SYNTHESISL_ABSORB               ,//錬成　吸収
			SYNTHESIS_SPARK                 ,//錬成　スパーク
			CLASSUP_1                       ,//クラスアップ　エフェクト1
			CLASSUP_2                       ,//クラスアップ　エフェクト2
			CLASSUP_RESULT                  ,//クラスアップ　完了
			GACHA_RESUME_START              ,//ガチャ　振込開始
			GACHA_RESUME_DROPDOWN           ,//ガチャ　振込　落下
			GACHA_RESUME_OPEN               ,//ガチャ　振込　着地
			GACHA_CHARA_SHOW                ,//ガチャ　キャラクター中段演出
			GACHA_SIGN                      ,//ガチャ　署名
			SHOP_OPEN                       ,//ショップ　オープン
			SHOP_REGISTER                   ,//ショップ　登録　課金ダイヤ付与音
			FAIRY_MESSAGE_OPEN              ,//妖精　伝言　開封音
			STAMP                           ,//判子音
			ITEM_USE                        ,//アイテム　使用音
			LOCK                            ,//鍵　鍵をかけた時の音
			ROLLOVER                        ,//ロールオーバー音
			COUNT_NUMBER                    ,//デジタルカウントダウン音
			EQUIPMENT_CHANGE                ,//装備　変更
			MAINCLICK                       ,//メイン画面タップ演出
			GROW_LOSE                       ,//育成戦法画面　楔で敗北した時の音
			GROW_RESET                      ,//育成戦法画面　リセット音
			GROW_WIN_01F                    ,//育成戦法画面　戦法開始時(最高階層でないとき)
			GROW_WIN_35F                    ,//育成戦法画面　戦法開始時(最高階層)
			GROW_END                        ,//育成戦法画面　育成終了時
			GROW_MAX                        ,//育成戦法画面　戦法がMAXになったとき
			GROW_UP                         ,//育成戦法画面　戦法がレベルアップしたとき
			SYNTHESIS_WORDS                 ,//錬成　wordsが出るとき
			PRIZE                           ,//賞品を獲得した音
			LARGEBOSS_REROLL_19F            ,//大型１９　リロールの音
			LARGEBOSS_REROLL_60F            ,//大型６０　リロールの音
			EVENT16072901_FIREEFFECT        ,//EventKyoten16072901　火加減チェックの時の音2
			EVENT16072901_ADDFUEL           ,//EventKyoten16072901　火加減チェックの時の音1
			EVENT16072901_FAIRY             ,//EventKyoten16072901　妖精を退かす時の音
			EVENT16083101_SPARK_1           ,//EventKyoten16083101　火花１
			EVENT16083101_SPARK_2           ,//EventKyoten16083101　火花２
			EVENT16083101_SPARK_3           ,//EventKyoten16083101　火花３
			EVENT16083101_SPARK_4           ,//EventKyoten16083101　火花４
			EVENT16083101_LETTER_1          ,//EventKyoten16083101　手紙表示
			EVENT16083101_LETTER_2          ,//EventKyoten16083101　セリフうにょーん
			EVENT16102801_CLICK_1           ,//EventKyoten16102801　クリック１
			EVENT16102801_CLICK_2           ,//EventKyoten16102801　クリック２
			EVENT16120901_DREAM             ,//EventKyoten16120901　ドリーム
			EVENT16120901_HANGDOWN          ,//EventKyoten16120901　吊す時の音
			EVENT16120901_SHINING_WEAK      ,//EventKyoten16120901　輝き　弱
			EVENT16120901_SHINING_DURING    ,//EventKyoten16120901　輝き　基礎
			EVENT16120901_SHINING_STRENGTH_1,//EventKyoten16120901　輝き　強
			EVENT17022401_BOOKMARK_ADD_1    ,//EventKyoten17022401　しおり追加
			EVENT17053101_DRINKSET			,//EventKyoten17053101　置いた時
			EVENT17053101_DRINKLANDING		,//EventKyoten17053101　落ちた時
			EVENT17053101_MIST				,//EventKyoten17053101　被爆した時
			EVENT17053101_ACID				,//EventKyoten17053101　酸の時
			EVENT17053101_SLIME				,//EventKyoten17053101　スライムを出した時
			EVENT17053101_HARBGET			,//EventKyoten17053101　ハーブ受け取り
			EVENT17053101_HARBSET			,//EventKyoten17053101　ハーブ設置
			EVENT17053101_SUPPLY			,//EventKyoten17053101　補給する時

			/// <summary>
			/// These four codes have no description comment in this enum or in s_list.
			/// </summary>
			NOTICE                          ,
			EVENT17083101_CRACKER_CHARGE    ,
			EVENT17083101_CRACKER1          ,
			EVENT17083101_CRACKER2          ,
			PRODUCT_FAILED					,//創造失敗
			EXPANDER_STRONG					,//ナイトメア強化
		}

		/// <summary>
		/// Dungeon sound codes. Most names embed the digits of their key, but QUESTSTART, QUESTEND,
		/// CURSOLSET and RESULT do not, so always read the key from dungeon_s_list.
		/// </summary>
		public enum CodesDungeon
		{
			DUNGEON_20000101                , // バトル
			DUNGEON_20010000                , // なでる
			DUNGEON_20010002                , // なでる
			DUNGEON_20021004                , // リロール
			DUNGEON_20040701                , // 超ナイトメア出現
			DUNGEON_20050402                , // ロール(走)
			DUNGEON_20060302                , // 当たり
			DUNGEON_20070008                , // 装備
			DUNGEON_20071001                , // 情報窓
			DUNGEON_20071002                , // 情報窓
			DUNGEON_20080102                , // 階層ボタン
			DUNGEON_20080201                , // 対話
			DUNGEON_20080902                , // 対話
			DUNGEON_20081801                , // ロール逃げ
			DUNGEON_20081802                , // ロール運
			DUNGEON_21010101                , // メモ
			DUNGEON_21010102                , // メモ
			DUNGEON_21010802                , // 相殺
			DUNGEON_21011104                , // 酸アタック
			DUNGEON_25010601                , // 猫
			DUNGEON_25011001                , // イロ失敗
			DUNGEON_26010202                , // 燃料
			DUNGEON_26010502                , // 燃料
			DUNGEON_27010603                , // おつかいアイテム追加
			DUNGEON_30321100                , // 創造完成
			DUNGEON_30700100                , // メニュー
			DUNGEON_30710200                , // 託児所
			DUNGEON_30800014                , // ショップ
			DUNGEON_30801400                , // ショップ物取り
			DUNGEON_30802001                , // ショップチケット
			DUNGEON_30900014                , // 判子
			DUNGEON_30901100                , // 判子
			DUNGEON_30990100                , // 賞品出現
			DUNGEON_31002200                , // 錬成カタカタ
			DUNGEON_45000002                , // マガタマ
			DUNGEON_60000012                , // ダメージ時
			DUNGEON_60000013                , // 祝福効果
			DUNGEON_60000014                , // ナイトメア消滅
			DUNGEON_60000015                , // ナイトメア発生
			DUNGEON_QUESTSTART              , // クエスト開始
			DUNGEON_QUESTEND                , // クエスト終了
			DUNGEON_CURSOLSET               , // CURSOL_SETSE
			DUNGEON_RESULT                  , // 結果のSE
		}

		/// <summary>
		/// Codes to keys. Keys are not unique: "_30950100" serves CLASSUP_1, GROW_RESET, GROW_END,
		/// GROW_MAX and GROW_UP.
		/// </summary>
		private static readonly Dictionary<Codes, string> s_list = new Dictionary<Codes, string>()
		{
			{ Codes.CLICK                            , "_30100100"	}, //クリック音
			{ Codes.LARGECLICK                       , "_30100000"	}, //大きなクリック音
			{ Codes.DECIDE                           , "_30100100"	}, //決定音
			{ Codes.TABCHANGE                        , "_30801600"	}, //タブ切替音(2016/02/15現在未使用)
			{ Codes.CANCEL                           , "_30100200"	}, //キャンセル音
			{ Codes.PAPER_SLIDE                      , "_30800700"	}, //紙スライド音
			{ Codes.START                            , "_30800100"	}, //新規スタート音
			{ Codes.BUILDING_LVUP                    , "_30300100"	}, //施設レベルアップ音
			{ Codes.PRODUCT_MAKE                     , "_30320200"	}, //創造パネル　創造スタート音
			{ Codes.PRODUCT_FIRE                     , "_30320100"	}, //創造パネル　火の音
			{ Codes.PRODUCT_SUCCESS                  , "_30321100"	}, //創造パネル　完成音
			{ Codes.SYNTHESIS_MATERIAL_DROPDOWN      , "_31002100"	}, //錬成　素材の出現
			{ Codes.SYNTHESIS_MATERIAL_OPEN          , "_31002200"	}, //錬成　素材の開口
			{ Codes.SYNTHESISL_ABSORB                , "_31002300"	}, //錬成　吸収
			{ Codes.SYNTHESIS_SPARK                  , "_31002400"	}, //錬成　スパーク
			{ Codes.CLASSUP_1                        , "_30950100"	}, //クラスアップ　エフェクト1
			{ Codes.CLASSUP_2                        , "_30950110"	}, //クラスアップ　エフェクト2
			{ Codes.CLASSUP_RESULT                   , "_30750100"	}, //クラスアップ　完了
			{ Codes.GACHA_RESUME_START               , "_31001100"	}, //ガチャ　振込開始
			{ Codes.GACHA_RESUME_DROPDOWN            , "_31008100"	}, //ガチャ　振込　落下
			{ Codes.GACHA_RESUME_OPEN                , "_31001300"	}, //ガチャ　振込　着地
			{ Codes.GACHA_CHARA_SHOW                 , "_31001200"	}, //ガチャ　キャラクター中段演出
			{ Codes.GACHA_SIGN                       , "_31001400"	}, //ガチャ　署名
			{ Codes.SHOP_OPEN                        , "_30800700"	}, //ショップ　オープン
			{ Codes.SHOP_REGISTER                    , "_30800400"	}, //ショップ　登録　課金ダイヤ付与音
			{ Codes.FAIRY_MESSAGE_OPEN               , "_30800800"	}, //妖精　伝言　開封音
			{ Codes.STAMP                            , "_30901100"	}, //判子音
			{ Codes.ITEM_USE                         , "_30800800"	}, //アイテム　使用音
			{ Codes.LOCK                             , "_31007100"	}, //鍵　鍵をかけた時の音
			{ Codes.ROLLOVER                         , "_31003100"	}, //ロールオーバー音
			{ Codes.COUNT_NUMBER                     , "_30800600"	}, //デジタルカウントダウン音
			{ Codes.EQUIPMENT_CHANGE                 , "_31009100"	}, //装備　変更
			{ Codes.MAINCLICK                        , "_31000100"	}, //メイン画面タップ演出
			{ Codes.GROW_LOSE                        , "_31001400"	}, //育成戦法画面　楔で敗北した時の音
			{ Codes.GROW_RESET                       , "_30950100"	}, //育成戦法画面　リセット音
			{ Codes.GROW_WIN_01F                     , "_31002300"	}, //育成戦法画面　戦法開始時(最高階層でないとき)
			{ Codes.GROW_WIN_35F                     , "_30950110"	}, //育成戦法画面　戦法開始時(最高階層)
			{ Codes.GROW_END                         , "_30950100"	}, //育成戦法画面　育成終了時
			{ Codes.GROW_MAX                         , "_30950100"	}, //育成戦法画面　戦法がMAXになったとき
			{ Codes.GROW_UP                          , "_30950100"	}, //育成戦法画面　戦法がレベルアップしたとき
			{ Codes.SYNTHESIS_WORDS                  , "_31002500"	}, //錬成　wordsが出るとき
			{ Codes.PRIZE                            , "_30990100"	}, //賞品を獲得した音
			{ Codes.LARGEBOSS_REROLL_19F             , "_20021004"	}, //大型１９　リロールの音
			{ Codes.LARGEBOSS_REROLL_60F             , "_30950110"	}, //大型６０　リロールの音
			{ Codes.EVENT16072901_FIREEFFECT         , "_20080101"	}, //EventKyoten16072901　火加減チェックの時の音2
			{ Codes.EVENT16072901_ADDFUEL            , "_26010102"	}, //EventKyoten16072901　火加減チェックの時の音1
			{ Codes.EVENT16072901_FAIRY              , "_31003100"	}, //EventKyoten16072901　妖精を退かす時の音
			{ Codes.EVENT16083101_SPARK_1            , "_20021004"	}, //EventKyoten16083101　火花１
			{ Codes.EVENT16083101_SPARK_2            , "_20060603"	}, //EventKyoten16083101　火花２
			{ Codes.EVENT16083101_SPARK_3            , "_30950110"	}, //EventKyoten16083101　火花３
			{ Codes.EVENT16083101_SPARK_4            , "_20021004"	}, //EventKyoten16083101　火花４
			{ Codes.EVENT16083101_LETTER_1           , "_31008100"	}, //EventKyoten16083101　手紙表示
			{ Codes.EVENT16083101_LETTER_2           , "_30800700"	}, //EventKyoten16083101　セリフうにょーん
			{ Codes.EVENT16102801_CLICK_1            , "_21010401"	}, //EventKyoten16102801　クリック１
			{ Codes.EVENT16102801_CLICK_2            , "_30802021"	}, //EventKyoten16102801　クリック２
			{ Codes.EVENT16120901_DREAM              , "_20060501"	}, //EventKyoten16120901　ドリーム
			{ Codes.EVENT16120901_HANGDOWN           , "_20021001"	}, //EventKyoten16120901　吊す時の音
			{ Codes.EVENT16120901_SHINING_WEAK       , "_21010803"	}, //EventKyoten16120901　輝き　弱
			{ Codes.EVENT16120901_SHINING_DURING     , "_20060801"	}, //EventKyoten16120901　輝き　基礎
			{ Codes.EVENT16120901_SHINING_STRENGTH_1 , "_20081302"	}, //EventKyoten16120901　輝き　強
			{ Codes.EVENT17022401_BOOKMARK_ADD_1     , "_27010603"	}, //EventKyoten17022401　しおり追加
			{ Codes.EVENT17053101_DRINKSET			 , "_60000008"	}, //EventKyoten17053101　置いた時
			{ Codes.EVENT17053101_DRINKLANDING		 , "_60000009"	}, //EventKyoten17053101　落ちた時
			{ Codes.EVENT17053101_MIST				 , "_60000010"	}, //EventKyoten17053101　被爆した時
			{ Codes.EVENT17053101_ACID				 , "_21010203"	}, //EventKyoten17053101　酸の時
			{ Codes.EVENT17053101_SLIME				 , "_21010402"	}, //EventKyoten17053101　スライムを出した時
			{ Codes.EVENT17053101_HARBGET			 , "_21010901"	}, //EventKyoten17053101　ハーブ受け取り
			{ Codes.EVENT17053101_HARBSET			 , "_21011603"	}, //EventKyoten17053101　ハーブ設置
			{ Codes.EVENT17053101_SUPPLY			 , "_21010101"	}, //EventKyoten17053101　補給する時

			{ Codes.NOTICE                           , "_60000011"	},
			{ Codes.EVENT17083101_CRACKER_CHARGE     , "_27010602"	},
			{ Codes.EVENT17083101_CRACKER1           , "_30800091"	},
			{ Codes.EVENT17083101_CRACKER2           , "_20050704"	},
			{ Codes.PRODUCT_FAILED					 , "_20010602"	}, //創造失敗
			{ Codes.EXPANDER_STRONG					 , "_60000016"	}, //ナイトメア強化
		};

		/// <summary>
		/// Dungeon codes to keys. QUESTSTART and QUESTEND both map to "_30890100".
		/// </summary>
		private static readonly Dictionary<CodesDungeon, string> dungeon_s_list = new Dictionary<CodesDungeon, string>()
		{
			{ CodesDungeon.DUNGEON_20000101, "_20000101" }, // バトル
			{ CodesDungeon.DUNGEON_20010000, "_20010000" }, // なでる
			{ CodesDungeon.DUNGEON_20010002, "_20010002" }, // なでる
			{ CodesDungeon.DUNGEON_20021004, "_20021004" }, // リロール
			{ CodesDungeon.DUNGEON_20040701, "_20040701" }, // 超ナイトメア出現
			{ CodesDungeon.DUNGEON_20050402, "_20050402" }, // ロール(走)
			{ CodesDungeon.DUNGEON_20060302, "_20060302" }, // 当たり
			{ CodesDungeon.DUNGEON_20070008, "_20070008" }, // 装備
			{ CodesDungeon.DUNGEON_20071001, "_20071001" }, // 情報窓
			{ CodesDungeon.DUNGEON_20071002, "_20071002" }, // 情報窓
			{ CodesDungeon.DUNGEON_20080102, "_20080102" }, // 階層ボタン
			{ CodesDungeon.DUNGEON_20080201, "_20080201" }, // 対話
			{ CodesDungeon.DUNGEON_20080902, "_20080902" }, // 対話
			{ CodesDungeon.DUNGEON_20081801, "_20081801" }, // ロール逃げ
			{ CodesDungeon.DUNGEON_20081802, "_20081802" }, // ロール運
			{ CodesDungeon.DUNGEON_21010101, "_21010101" }, // メモ
			{ CodesDungeon.DUNGEON_21010102, "_21010102" }, // メモ
			{ CodesDungeon.DUNGEON_21010802, "_21010802" }, // 相殺
			{ CodesDungeon.DUNGEON_21011104, "_21011104" }, // 酸アタック
			{ CodesDungeon.DUNGEON_25010601, "_25010601" }, // 猫
			{ CodesDungeon.DUNGEON_25011001, "_25011001" }, // イロ失敗
			{ CodesDungeon.DUNGEON_26010202, "_26010202" }, // 燃料
			{ CodesDungeon.DUNGEON_26010502, "_26010502" }, // 燃料
			{ CodesDungeon.DUNGEON_27010603, "_27010603" }, // おつかいアイテム追加
			{ CodesDungeon.DUNGEON_30321100, "_30321100" }, // 創造完成
			{ CodesDungeon.DUNGEON_30700100, "_30700100" }, // メニュー
			{ CodesDungeon.DUNGEON_30710200, "_30710200" }, // 託児所
			{ CodesDungeon.DUNGEON_30800014, "_30800014" }, // ショップ
			{ CodesDungeon.DUNGEON_30801400, "_30801400" }, // ショップ物取り
			{ CodesDungeon.DUNGEON_30802001, "_30802001" }, // ショップチケット
			{ CodesDungeon.DUNGEON_30900014, "_30900014" }, // 判子
			{ CodesDungeon.DUNGEON_30901100, "_30901100" }, // 判子
			{ CodesDungeon.DUNGEON_30990100, "_30990100" }, // 賞品出現
			{ CodesDungeon.DUNGEON_31002200, "_31002200" }, // 錬成カタカタ
			{ CodesDungeon.DUNGEON_45000002, "_45000002" }, // マガタマ
			{ CodesDungeon.DUNGEON_60000012, "_60000012" }, // ダメージ時
			{ CodesDungeon.DUNGEON_60000013, "_60000013" }, // 祝福効果
			{ CodesDungeon.DUNGEON_60000014, "_60000014" }, // ナイトメア消滅
			{ CodesDungeon.DUNGEON_60000015, "_60000015" }, // ナイトメア発生
			{ CodesDungeon.DUNGEON_QUESTSTART, "_30890100" }, // クエスト開始
			{ CodesDungeon.DUNGEON_QUESTEND, "_30890100" }, // クエスト終了
			{ CodesDungeon.DUNGEON_CURSOLSET, "_27010602" }, // CURSOL_SETSE
			{ CodesDungeon.DUNGEON_RESULT, "_30720100" }, // 結果のSE
		};

		/// <summary>
		/// Returns one key per code, duplicates included, so a caller that loads assets from this
		/// list may request the same key more than once.
		/// </summary>
		public static string[] GetKeys() {return s_list.Values.ToArray();}
		/// <summary>
		/// Throws KeyNotFoundException when the code has no entry in s_list.
		/// </summary>
		public static string GetKey(Codes code) {return s_list[code];}

		/// <summary>
		/// Like GetKeys, duplicates are kept, for example "_30890100" appears twice.
		/// </summary>
		public static string[] GetKeys_Dungeon() { return dungeon_s_list.Values.ToArray(); }
		/// <summary>
		/// Throws KeyNotFoundException when the code has no entry in dungeon_s_list.
		/// </summary>
		public static string GetKey_Dungeon(CodesDungeon code) { return dungeon_s_list[code]; }
	}
}
#pragma warning restore 1591
