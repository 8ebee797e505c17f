/*
 * Keeps two JSON settings trees: a per-device tree (volume, power saving, theme song) and a
 * per-account tree (card sort orders and filters, quest and story progress, assorted flags). Each
 * tree is built by layering bundled defaults under values stored in PlayerPrefs; the account tree
 * can also take values the server sent. LoadDeviceSettings and Load fill the two trees that the
 * typed properties read and write, and each property resolves its dotted key through GetSettings
 * into one of them. Setters only change memory: Save writes both trees back to PlayerPrefs, and
 * ApplySettings pushes volume, mute and frame-rate values into the sound service and the
 * application.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Security;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brirezo.Services
{
    /// <summary>
    /// ユーザー設定サービス
    /// </summary>
    public class UserSettingsService : IService
    {
        //***********************************************************************
        // constant value
        //***********************************************************************
        /// <summary>Key of UserId</summary>
        private const string KEY_USER_ID = "UserSettingsService.userId";
        /// <summary>Key of Settings</summary>
        private const string KEY_SETTINGS = "UserSettingsService.settings";
        /// <summary>Key of DeviceSettings</summary>
        private const string KEY_DEVICE_SETTINGS = "UserSettingsService.deviceSettings";
        /// <summary>Path of DefaultUserSettings</summary>
        private const string KEY_DEFAULT_USER_SETTINGS = "DefaultSettings/UserSettings";
        /// <summary>Path of DefaultDeviceSettings</summary>
        private const string KEY_DEFAULT_DEVICE_SETTINGS = "DefaultSettings/DeviceSettings";
        /// <summary>サーバーと共有する設定キー</summary>
        private static readonly string[] SHARED_KEYS = { "reset_date", "largebossHowto" };
        /// <summary>端末ごとに管理する設定キー</summary>
        private static readonly string[] DEVICE_KEYS = { "volume", "power_save", "opThemeSong" };
        /// <summary>deleteが必要なデータ</summary>
        private static readonly string[] DELETE_KEYS = {
            "select_deck_number",
            "battlefield_difficulty",
            "last_quest_mode",
            "quest_current_tab",
            "limit_part_id",
            "quest_current_part_id",
            "last_chapter_id",
            "last_stage_id",
            "last_special_chapter_id",
            "last_special_stage_id",
            "quest_first_attained",
            "character_story_scenario_skip",
            "last_character_story_card_id",
            "last_character_story_stage_id",
            "character_story_first_attained",
            "last_quest_mode_A",
            "quest_current_tab_A",
            "limit_part_id_A",
            "quest_current_part_id_A",
            "last_chapter_id_A",
            "last_stage_id_A",
            "last_special_chapter_id_A",
            "last_special_stage_id_A",
            "quest_first_attained_A",
            "character_story_scenario_skip_A",
            "last_character_story_card_id_A",
            "last_character_story_stage_id_A",
            "character_story_first_attained_A",
            "last_quest_mode_B",
            "quest_current_tab_B",
            "limit_part_id_B",
            "quest_current_part_id_B",
            "last_chapter_id_B",
            "last_stage_id_B",
            "last_special_chapter_id_B",
            "last_special_stage_id_B",
            "quest_first_attained_B",
            "character_story_scenario_skip_B",
            "last_character_story_card_id_B",
            "last_character_story_stage_id_B",
            "character_story_first_attained_B"
        };
        //***********************************************************************
        // field
        //***********************************************************************
        /// <summary>ユーザー設定情報</summary>
        private JsonObject m_settings;
        /// <summary>端末設定情報</summary>
        private JsonObject m_deviceSettings;
        //***********************************************************************
        // method
        //***********************************************************************
        /// <summary>
        /// 端末設定を読み込む
        /// </summary>
        public void LoadDeviceSettings()
        {
            //デフォルト設定の読み込み
            JsonObject defaultSettings = LoadDefaultSettings(KEY_DEFAULT_DEVICE_SETTINGS);
            //ユーザー設定情報の読み込み
            JsonObject userSettings = LoadLocalSettings(KEY_SETTINGS);
            //ユーザー設定から端末設定を抜き出して設定情報に反映
            userSettings = FilterSettings(userSettings, DEVICE_KEYS);
            //設定情報のマージ合成
            JsonObject settings1 = MergeSettings(defaultSettings, userSettings);
            //端末設定の読み込み
            JsonObject deviceSettings = LoadLocalSettings(KEY_DEVICE_SETTINGS);
            //設定情報のマージ合成
            JsonObject settings = MergeSettings(settings1, deviceSettings);
            //ローカルの設定情報として保存
            m_deviceSettings = settings;
            //ローカル情報の反映
            ApplySettings();
        }
        /// <summary>
        /// Builds the account tree in rising priority: bundled defaults, then the unsuffixed
        /// KEY_SETTINGS entry with the device keys removed, then the entry stored under this
        /// account's hashed key. Each later layer overwrites matching top-level keys. The server's
        /// userSettings, which may be null, is consulted afterwards only for reset_date and the
        /// SHARED_KEYS. UserService must already hold the platform, world and user ids, because
        /// GetSettingsKey hashes them.
        /// </summary>
        public void Load(JsonDictionary userSettings)
        {
            //デフォルト設定の読み込み
            JsonObject defaultSettings = LoadDefaultSettings(KEY_DEFAULT_USER_SETTINGS);
            //ユーザー設定情報の読み込み ユーザーごとに読み込む内容が変わるため暫定
            JsonObject localSettings = LoadLocalSettings(KEY_SETTINGS);
            //（マージ前に）ローカル設定から端末設定を除外
            localSettings = FilterSettings(localSettings, DEVICE_KEYS, true);
            //設定情報のマージ合成
            JsonObject settings1 = MergeSettings(defaultSettings, localSettings);
            //設定情報のマージ合成
            JsonObject localSettings2 = LoadLocalSettings(GetSettingsKey());
            JsonObject settings = MergeSettings(settings1, localSettings2);

            // サーバーから取得してきたデータとの比較
            if (userSettings != null)
            {
                // Each server key goes through both checks below, so one key can trigger the reset
                // and then the shared-key copy in the same pass.
                foreach (var key in userSettings.Keys)
                {
                    if (key == "reset_date")
                    {
                        // Timestamps are compared as plain digits. Spaces, colons and hyphens are
                        // stripped, so a value in the yyyy-MM-dd HH:mm:ss form written by the
                        // reset becomes a 14-digit number yyyyMMddHHmmss. A missing or empty local
                        // value counts as 0, so it never beats the server.
                        string localValue = "0";
                        if (settings.dictionary.ContainsKey(key) && !string.IsNullOrEmpty(settings[key].ToString()))
                        {
                            localValue = settings[key].ToString().Replace(" ", string.Empty);
                            localValue = localValue.Replace(":", string.Empty);
                            localValue = localValue.Replace("-", string.Empty);
                        }

                        // A missing or empty server value becomes fifteen nines, which is larger
                        // than any 14-digit stamp, so the local side loses and the reset runs.
                        string serverValue = "999999999999999";
                        if (!string.IsNullOrEmpty(userSettings[key].ToString()))
                        {
                            serverValue = userSettings[key].ToString().Replace(" ", string.Empty);
                            serverValue = serverValue.Replace(":", string.Empty);
                            serverValue = serverValue.Replace("-", string.Empty);
                        }

                        // The reset runs unless the local stamp is strictly later than the
                        // server's; equal stamps also reset. long.Parse throws a FormatException
                        // if anything other than digits remains after stripping. The reset then
                        // stores the current local time, so later loads compare against the moment
                        // of this reset.
                        if (long.Parse(localValue) <= long.Parse(serverValue))
                        {
                            //ローカルのデータ削除
                            foreach (string deleteKey in DELETE_KEYS)
                            {
                                // Removes the quest, story and deck progress entries from the
                                // merged tree that is about to become m_settings. This covers the
                                // unsuffixed names and the _A and _B variants that the properties
                                // build from fileType.
                                settings.dictionary.Remove(deleteKey);
                            }
                            // ローカルのPlayerPrefsのデータ削除
                            DeleteSettings();
                            // アカウント移行情報の削除
                            settings.dictionary.Remove("reset_date");
                            // アカウント移行情報の書き換え
                            settings.dictionary.AddObject("reset_date", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                    }


                    // Shared keys are filled from the server only when the local tree lacks them,
                    // so local values win. By this point reset_date is always present, because the
                    // block above either found it or wrote a new one, so in effect only the other
                    // shared keys are copied here.
                    if (((JsonDictionary)settings).ContainsKey(key) == false && SHARED_KEYS.Contains(key))
                    {
                        // The server node is stored as it is, with no comparison.
                        settings[key] = userSettings[key];
                    }
                }
            }

            //ローカルの設定情報として保存
            m_settings = settings;

            //ローカル情報の反映
            ApplySettings();
        }
        /// <summary>
        /// デフォルト設定情報をロードする
        /// </summary>
        /// <param name="path">アセットパス</param>
        /// <returns>デフォルト設定情報</returns>
        private JsonObject LoadDefaultSettings(string path)
        {
            // Reads a JSON text asset bundled with the app through AssetLoadService. The path
            // names an embedded resource, not a PlayerPrefs key.
            AssetLoadService loadService = Container.Get<AssetLoadService>();
            TextAsset asset = loadService.LoadEmbedAsset<TextAsset>(path);
            return Json.Deserialize(asset.text);
        }

        /// <summary>
        /// ローカルの設定情報を読み込む
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>ローカル設定情報</returns>
        private JsonObject LoadLocalSettings(string key)
        {
            // For a key that was never stored, PlayerPrefs gives its default text. FilterSettings
            // and MergeSettings both accept a null result and leave the other layers as they are.
            string settingsJson = PlayerPrefs.GetString(key);
            return Json.Deserialize(settingsJson);
        }

        /// <summary>
        /// 設定情報を引数1の設定情報に引数2をマージする
        /// </summary>
        /// <param name="left">base設定情報</param>
        /// <param name="right">上書き設定情報</param>
        /// <returns>マージした設定情報</returns>
        private JsonObject MergeSettings(JsonObject left, JsonObject right)
        {
            // Shallow merge that modifies and returns left itself. Each top-level key of right
            // replaces the matching key of left whole, so a nested object is not merged field by
            // field. For example, defaults holding volume with bgm, se and voice, merged with a
            // right side holding volume with only bgm, leave just bgm under volume. A null right
            // returns left unchanged.
            if (right != null)
            {
                var setting = ((JsonDictionary)right).Keys;
                foreach (var key in setting)
                {
                    left[key] = right[key];
                }

            }
            return left;
        }
        /// <summary>
        /// ローカルの設定情報を保存する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="settings">設定情報</param>
        private void SaveLocalSettings(string key, JsonObject settings)
        {
            // Writes the tree as JSON text. PlayerPrefs.Save flushes it to disk at once instead of
            // waiting for application quit.
            var text = Serialize(settings);
            PlayerPrefs.SetString(key, text);
            PlayerPrefs.Save();
        }
        /// <summary>
        /// ローカルの設定情報を保存し、反映する
        /// </summary>
        public void Save()
        {
            //ローカルの設定情報の保存
            SaveLocalSettings(GetSettingsKey(), m_settings);
            // The account tree goes to the hashed per-account key and the device tree to
            // KEY_DEVICE_SETTINGS. The unsuffixed KEY_SETTINGS entry that both loaders read is
            // never written here.
            SaveLocalSettings(KEY_DEVICE_SETTINGS, m_deviceSettings);
            //ローカルの設定情報の反映
            ApplySettings();
        }

        //***********************************************************************
        // field (like property)
        //***********************************************************************
        /// <summary>BGM音量</summary>
        public uint bgmVolume
        {
            // volume is a device key, so volume.bgm lives in the device tree as volume, then bgm.
            // The value 40 is used when that path is missing.
            get { return (uint)GetValue("volume.bgm", 40); }
            set { SetValue("volume.bgm", value); }
        }
        /// <summary>SE音量</summary>
        public uint seVolume
        {
            get { return (uint)GetValue("volume.se", 40); }
            set { SetValue("volume.se", value); }
        }
        /// <summary>Voice音量</summary>
        public uint voiceVolume
        {
            get { return (uint)GetValue("volume.voice", 40); }
            set { SetValue("volume.voice", value); }
        }
        /// <summary>ミュート</summary>
        public bool mute
        {
            get { return (bool)GetValue("volume.mute", false); }
            set { SetValue("volume.mute", value); }
        }
        /// <summary>省電力モード</summary>
        public bool powerSave
        {
            // Top-level device key; when true, ApplySettings halves the frame rate.
            get { return (bool)GetValue("power_save", false); }
            set { SetValue("power_save", value); }
        }
        /// <summary>テーマ曲設定</summary>
        public int opThemeSong
        {
            get { return (int)GetValue("opThemeSong", 1); }
            set { SetValue("opThemeSong", value); }
        }
        //------------------------------------------------------------
        // ファイルサフィックス
        //------------------------------------------------------------
        /// <summary>ファイルサフィックス</summary>
        public string fileType
        {
            // Suffix appended to most account keys below, so changing it switches the game to a
            // separate set of sort orders and progress values. With the default _A, lastStageId
            // reads last_stage_id_A. file_type itself is unsuffixed.
            get { return (string)GetValue("file_type", "_A"); }
            set { SetValue("file_type", value); }
        }
        //------------------------------------------------------------
        // カードソート順
        //------------------------------------------------------------

        /// <summary>カード図鑑のソート順</summary>
        public int cardSortTypeAllUnit
        {
            // The dot puts these values under a nested card_sort_type object in the account tree.
            // With fileType _A, the leaf here is allUnit_A.
            get { return (int)GetValue("card_sort_type.allUnit" + fileType, 0); }
            set { SetValue("card_sort_type.allUnit" + fileType, value); }
        }
        /// <summary>カード図鑑の職業フィルター</summary>
        public int cardFilterJobIdAllUnit
        {
            get { return (int)GetValue("card_filter_jobId.allUnit" + fileType, 0); }
            set { SetValue("card_filter_jobId.allUnit" + fileType, value); }
        }


        /// <summary>カード図鑑のソート順</summary>
        public int cardSortTypeCharaStory
        {
            get { return (int)GetValue("card_sort_type.charaStory" + fileType, 5); }
            set { SetValue("card_sort_type.charaStory" + fileType, value); }
        }
        /// <summary>カード図鑑の職業フィルター</summary>
        public int cardFilterJobIdCharaStory
        {
            get { return (int)GetValue("card_filter_jobId.charaStory" + fileType, 0); }
            set { SetValue("card_filter_jobId.charaStory" + fileType, value); }
        }

        /// <summary>強化画面のソート順</summary>
        public int cardSortTypeCompose
        {
            get { return (int)GetValue("card_sort_type.compose" + fileType, 0); }
            set { SetValue("card_sort_type.compose" + fileType, value); }
        }
        /// <summary>強化画面の職業フィルター</summary>
        public int cardFilterJobIdCompose
        {
            get { return (int)GetValue("card_filter_jobId.compose" + fileType, 0); }
            set { SetValue("card_filter_jobId.compose" + fileType, value); }
        }

        /// <summary>デッキ編成画面のソート順</summary>
        public int cardSortTypeDeck
        {
            get { return (int)GetValue("card_sort_type.deck" + fileType, 0); }
            set { SetValue("card_sort_type.deck" + fileType, value); }
        }
        /// <summary>デッキ編成画面の職業フィルター</summary>
        public int cardFilterJobIdDeck
        {
            get { return (int)GetValue("card_filter_jobId.deck" + fileType, 0); }
            set { SetValue("card_filter_jobId.deck" + fileType, value); }
        }
        /// <summary>プロパガンダ画面のソート順</summary>
        public int cardSortTypePublicity
        {
            get { return (int)GetValue("card_sort_type.publicity" + fileType, 1); }
            set { SetValue("card_sort_type.publicity" + fileType, value); }
        }
        /// <summary>プロパガンダ画面の職業フィルター</summary>
        public int cardFilterJobIdPublicity
        {
            get { return (int)GetValue("card_filter_jobId.publicity" + fileType, 0); }
            set { SetValue("card_filter_jobId.publicity" + fileType, value); }
        }

        /// <summary>領土集中支援画面のソート順</summary>
        public int cardSortTypeTerritoryAssign
        {
            get { return (int)GetValue("card_sort_type.territoryAssign" + fileType, 0); }
            set { SetValue("card_sort_type.territoryAssign" + fileType, value); }
        }
        /// <summary>領土集中支援の職業フィルター</summary>
        public int cardFilterJobIdTerritoryAssign
        {
            get { return (int)GetValue("card_filter_jobId.territoryAssign" + fileType, 0); }
            set { SetValue("card_filter_jobId.territoryAssign" + fileType, value); }
        }

        /// <summary>転生画面のソート順</summary>
        public int cardSortTypeTransmigration
        {
            get { return (int)GetValue("card_sort_type.transmigration" + fileType, 0); }
            set { SetValue("card_sort_type.transmigration" + fileType, value); }
        }
        /// <summary>転生画面の職業フィルター</summary>
        public int cardFilterJobIdTransmigration
        {
            get { return (int)GetValue("card_filter_jobId.transmigration" + fileType, 0); }
            set { SetValue("card_filter_jobId.transmigration" + fileType, value); }
        }

        /// <summary>デッキ番号</summary>
        public int selectDeckNumber
        {
            // Unlike the quest and story keys below, the suffixed forms of this key and of
            // battlefield_difficulty are not listed in DELETE_KEYS, so they survive the reset in
            // Load.
            get { return (int)GetValue("select_deck_number" + fileType, 0); }
            set { SetValue("select_deck_number" + fileType, value); }
        }
        /// <summary> Battlefield拡大縮小率</summary>
        public float battlefieldZoomRate
        {
            get { return (float)GetValue("battlefield_zoom_rate" + fileType, 1); }
            set { SetValue("battlefield_zoom_rate" + fileType, value); }
        }
        /// <summary> Battlefield難易度</summary>
        public int battlefieldDifficulty
        {
            get { return (int)GetValue("battlefield_difficulty" + fileType, 0); }
            set { SetValue("battlefield_difficulty" + fileType, value); }
        }

        /// <summary>クエストモード</summary>
        public string lastQuestMode
        {
            // Returns null when the key was never set.
            get { return (string)GetValue("last_quest_mode" + fileType, null); }
            set { SetValue("last_quest_mode" + fileType, value); }
        }

        /// <summary>クエストタブ</summary>
        public string currentQuestTab
        {
            get { return (string)GetValue("quest_current_tab" + fileType, null); }
            set { SetValue("quest_current_tab" + fileType, value); }
        }

        /// <summary>制限パート情報</summary>
        public int limitPartId
        {
            get { return (int)GetValue("limit_part_id" + fileType, 0); }
            set { SetValue("limit_part_id" + fileType, value); }
        }

        /// <summary>クエストパート番号</summary>
        public int currentPartId
        {
            get { return (int)GetValue("quest_current_part_id" + fileType, 999); }
            set { SetValue("quest_current_part_id" + fileType, value); }
        }

        /// <summary>クエスト最終挑戦章id</summary>
        public int lastChapterId
        {
            // This key and the quest and story keys down to characterStoryFirstAttained appear in
            // DELETE_KEYS with both suffixes, so the reset in Load clears them.
            get { return (int)GetValue("last_chapter_id" + fileType, 0); }
            set { SetValue("last_chapter_id" + fileType, value); }
        }

        /// <summary>クエスト最終挑戦ステージid</summary>
        public int lastStageId
        {
            get { return (int)GetValue("last_stage_id" + fileType, 0); }
            set { SetValue("last_stage_id" + fileType, value); }
        }

        /// <summary>エリアボス最終挑戦章id</summary>
        public int lastSpecialChapterId
        {
            get { return (int)GetValue("last_special_chapter_id" + fileType, 0); }
            set { SetValue("last_special_chapter_id" + fileType, value); }
        }

        /// <summary>エリアボス最終挑戦ステージid</summary>
        public int lastSpecialStageId
        {
            get { return (int)GetValue("last_special_stage_id" + fileType, 0); }
            set { SetValue("last_special_stage_id" + fileType, value); }
        }

        /// <summary>ストーリーを初めて見たか</summary>
        public bool questFirstAttained
        {
            get { return (bool)GetValue("quest_first_attained" + fileType, false); }
            set { SetValue("quest_first_attained" + fileType, value); }
        }

        /// <summary>キャラストーリースキップフラグ</summary>
        public bool characterStoryScenarioSkip
        {
            get { return (bool)GetValue("character_story_scenario_skip" + fileType, false); }
            set { SetValue("character_story_scenario_skip" + fileType, value); }
        }

        /// <summary>最終キャラクターストーリーカードNO</summary>
        public int lastCharacterStoryCardNo
        {
            get { return (int)GetValue("last_character_story_card_id" + fileType, 0); }
            set { SetValue("last_character_story_card_id" + fileType, value); }
        }
        /// <summary>最終キャラクターストーリー挑戦ステージid</summary>
        public int lastCharacterStoryStageId
        {
            get { return (int)GetValue("last_character_story_stage_id" + fileType, 0); }
            set { SetValue("last_character_story_stage_id" + fileType, value); }
        }

        /// <summary>キャラクターストーリーを初めて見たか</summary>
        public bool characterStoryFirstAttained
        {
            get { return (bool)GetValue("character_story_first_attained" + fileType, false); }
            set { SetValue("character_story_first_attained" + fileType, value); }
        }

        /// <summary>レビュー用フラグ</summary>
        public bool evaluated
        {
            // Not in DELETE_KEYS, so it survives the reset in Load, as do the extra-story flag and
            // the mypage time below.
            get { return (bool)GetValue("evaluated" + fileType, false); }
            set { SetValue("evaluated" + fileType, value); }
        }
        /// <summary>キャラストーリー２つ目フラグ</summary>
        public bool characterStoryExtraFlg
        {
            get { return (bool)GetValue("character_story_extra_flg" + fileType, false); }
            set { SetValue("character_story_extra_flg" + fileType, value); }
        }

        /// <summary>マイページ最終API実行時間</summary>
        public string lastMypageRequestTime
        {
            get { return (string)GetValue("last_mypage_request_time" + fileType, null); }
            set { SetValue("last_mypage_request_time" + fileType, value); }
        }

        /// <summary> 特殊ボイスを再生したかのフラグを取る </summary>
        public bool getIsPlaySpecialVoice(string _cardid)
        {
            // The card id becomes part of a top-level key in the account tree, giving one key per
            // card. An id containing a dot would instead create a nested path.
            return (bool)GetValue("is_play_special_voice_" + _cardid, false);
        }

        /// <summary> 特殊ボイスを再生したかのフラグを立てる </summary>
        public void setIsPlaySpecialVoice(string _cardid, bool isPlay)
        {
            SetValue("is_play_special_voice_" + _cardid, isPlay);
        }

        /// <summary>ダンジョンオートモード設定</summary>
        public int DungeonWalkMode
        {
            // No fileType suffix, so a single value is shared by both suffix sets.
            get { return (int)GetValue("DungeonWalkMode", 0); }
            set { SetValue("DungeonWalkMode", value); }
        }
        //***********************************************************************
        // function
        //***********************************************************************
        /// <summary>
        /// 設定のマージ
        /// </summary>
        /// <param name="dic1">ベース設定</param>
        private void MergeValues( JsonDictionary dic1, JsonDictionary dic2)
        {
            foreach (var key in dic2.Keys)
            {
                dic1[key] = dic2[key];
            }
        }
        /// <summary>
        /// 値の設定
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">設定する値</param>
        private void SetValue(string key, object value)
        {
            // GetSettings picks the device or account tree from the key's first segment before the
            // path is walked.
            JsonObject element = GetSettings(key);
            InnerSetValue(element, key, value);
        }
        /// <summary>
        /// 設定ツリーに値を設定する
        /// </summary>
        /// <param name="element">大本になる設定</param>
        /// <param name="key">キー文字列</param>
        /// <param name="value">値になるもの</param>
        private void InnerSetValue(JsonObject element, string key, object value)
        {
            // Splits the dotted key into parent objects and a leaf. volume.bgm gives the parent
            // volume and the leaf bgm; an undotted key has no parents and is set on the root.
            var paths = key.Split('.');
            var dirs = paths.Take(paths.Length - 1).ToArray();
            var file = paths.LastOrDefault();
            foreach (var dir in dirs)
            {
                var dict = (JsonDictionary)element;
                // Missing parents are created as empty Hashtables, so the whole path exists before
                // the leaf is written.
                if (dict != null && !dict.ContainsKey(dir)) dict.AddObject(dir, new Hashtable());
                element = dict[dir];
            }

            // The leaf is replaced whole with a new JsonObject wrapping value.
            element[file] = JsonObject.Create(value);
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>設定値</returns>
        private JsonObject GetValue(string key, object defaultValue)
        {
            JsonObject element = GetSettings(key);
            return InnerGetValue(element, key, defaultValue);
        }
        /// <summary>
        /// 値の取得
        /// </summary>
        /// <param name="element">JSONオブジェクト</param>
        /// <param name="key">キー文字列</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>値</returns>
        private JsonObject InnerGetValue(JsonObject element, string key, object defaultValue)
        {
            // Walks one segment at a time and returns the wrapped default as soon as a level is
            // missing. For example, volume.bgm on a tree without volume returns the wrapped
            // default 40.
            string[] paths = key.Split('.');
            foreach (string path in paths)
            {
                var dict = (JsonDictionary)element;
                if (dict == null || !dict.ContainsKey(path))
                    return JsonObject.Create(defaultValue);

                element = dict[path];
            }
            return element;
        }
        /// <summary>
        /// Routes by the first segment only. Keys starting with volume, power_save or opThemeSong
        /// go to the device tree, and every other key goes to the account tree, including the
        /// per-card is_play_special_voice_ keys.
        /// </summary>
        private JsonObject GetSettings(string key)
        {
            //キーの分岐
            string[] paths = key.Split('.');
            //UserかDeviceかの判定
            JsonObject setting = m_settings;
            if (DEVICE_KEYS.Contains(paths.FirstOrDefault()))
            {
                setting = m_deviceSettings;
            }
            return setting;
        }
        /// <summary>
        /// 設定情報のフィルタリング
        /// </summary>
        /// <param name="settings">設定情報</param>
        /// <param name="filterKeys">フィルターキー</param>
        /// <param name="exclude">フィルタリング除外</param>
        /// <returns>フィルタリング済み設定情報</returns>
        private JsonObject FilterSettings(JsonObject settings, string[] filterKeys, bool exclude = false)
        {
            // A null tree, as when nothing was stored, passes through as null.
            if (settings == null)
            {
                return null;
            }
            var deleteKeys = new List<string>();
            // Only the first dot segment of each top-level key is matched against filterKeys.
            foreach (var key in ((JsonDictionary)settings).Keys)
            {
                var paths = key.Split('.');
                var path = paths.FirstOrDefault();
                // The XOR picks the mode. With exclude false, entries whose first segment is not a
                // filter key are removed, keeping only device keys. With exclude true, entries
                // that are filter keys are removed. For example, a stored tree holding volume and
                // file_type keeps volume in the first mode and file_type in the second.
                if (!(exclude ^ filterKeys.Contains(path)))
                {
                    deleteKeys.Add(path);
                }
            }

            // Removal waits until the loop ends so that the key collection is not altered while it
            // is enumerated.
            foreach (var key in deleteKeys)
            {
                ((JsonDictionary)settings).Remove(key);
            }

            // The tree passed in is modified in place and returned.
            return settings;
        }
        /// <summary>
        /// Converts the tree into plain Dictionary and List objects that Json.Serialize can write.
        /// The root is always treated as a dictionary.
        /// </summary>
        private string Serialize(JsonObject jsonobj)
        {
            var json = SerializeDictionary((JsonDictionary)jsonobj);
            var text = Json.Serialize(json);
            return text;
        }
        private object SerializeObject(JsonObject jsonobj)
        {
            // Null nodes stay null in the output.
            if (jsonobj == null)
            {
                return null;
            }
            if (jsonobj.IsDictionary)
            {
                return SerializeDictionary((JsonDictionary)jsonobj);
            }
            if (jsonobj.IsCollection)
            {
                return SerializeCollection((JsonCollection)jsonobj);
            }
            // Any node that is neither a dictionary nor a collection is written as the text
            // ToString() gives it.
            return jsonobj.ToString();
        }

        private Dictionary<string, object> SerializeDictionary(JsonDictionary json)
        {
            var dic = new Dictionary<string, object>();
            foreach (var key in json.Keys)
            {
                // Recurses through nested objects and arrays, building the output depth first.
                dic[key] = SerializeObject(json[key]);
            }
            return dic;
        }

        private List<object> SerializeCollection(JsonCollection json)
        {
            var list = new List<object>();
            foreach (var elem in json)
            {
                list.Add(SerializeObject(elem));
            }
            return list;
        }
        /// <summary>
        /// 各種設定の反映
        /// </summary>
        public void ApplySettings()
        {
            // Reads only device-tree values, so it already reflects LoadDeviceSettings before Load
            // runs.
            var config = Container.Get<ConfigService>();
            var sound = Container.Get<SoundService>();
            // Each stored volume is capped at 100 and scaled to the 0 to 1 range: the default 40
            // becomes 0.4, and 250 becomes 1.0.
            sound.Bgm.bgmVolume = Mathf.Min(bgmVolume, 100) / 100F;
            sound.Se.seVolume = Mathf.Min(seVolume, 100) / 100F;
            sound.Voice.voiceVolume = Mathf.Min(voiceVolume, 100) / 100F;
            sound.Mute = mute;
            // Power saving halves the configured frame rate with a right shift that rounds down,
            // so 60 gives 30 and 45 gives 22.
            Application.targetFrameRate = !powerSave ? config.general.TARGET_FRAME_RATE : config.general.TARGET_FRAME_RATE >> 1;

        }
        /// <summary>
        /// プレイヤーに紐付く設定情報の保存キーの取得
        /// </summary>
        /// <returns>キー</returns>
        private string GetSettingsKey()
        {
            // The key is KEY_SETTINGS plus an MD5 hex digest of the environment key's own digest
            // joined with the platform, world and user ids. Each account in each environment
            // therefore gets its own PlayerPrefs entry, and the raw ids never appear in the key
            // name.
            var general = Brirezo.Services.ConfigService.instance.general;
            var userService = Container.Get<UserService>();

            var platformId = userService.platformId;
            var worldId = userService.worldId;
            var userId = userService.userId;
            var environment = Hash.Md5hex(general.ENVIROMENT_KEY);
            var original = string.Format("{0}.{1}.{2}.{3}", environment, platformId, worldId, userId);
            var hashedId = Hash.Md5hex(original);
            // The result has the form UserSettingsService.settings followed by a dot and 32 hex
            // characters.
            return string.Format("{0}.{1}", KEY_SETTINGS, hashedId);
        }
        /// <summary>
        /// 設定データを削除
        /// </summary>
        public void DeleteSettings()
        {
            // Deletes PlayerPrefs entries named directly by DELETE_KEYS. The two settings trees
            // are stored under other keys and are not touched here.
            foreach(var key in DELETE_KEYS)
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
    }
}
