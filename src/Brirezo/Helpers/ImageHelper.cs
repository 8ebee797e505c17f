using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Helpers
{
    /// <summary>
    /// イメージパスのヘルパークラス
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 3Dカードの1マスのWidth
        /// </summary>
        public const int CHARA_3D_CELL_WIDTH = 360;
        /// <summary>
        /// 3Dカードの1マスのHeight
        /// </summary>
        public const int CHARA_3D_CELL_HEIGHT = 270;
        /// <summary>
        /// 3Dカードの1マスのサイズ
        /// </summary>
        public static readonly Vector2 CHARA_3D_CELL_SIZE = new Vector2 (CHARA_3D_CELL_WIDTH, CHARA_3D_CELL_HEIGHT);
        /// <summary>
        /// 3Dカードの1マスの矩形
        /// </summary>
        public static readonly Rect CHARA_3D_CELL_RECT = new Rect (0, 0, CHARA_3D_CELL_WIDTH, CHARA_3D_CELL_HEIGHT);

        /// <summary>
        /// 全年齢版かどうか
        /// </summary>
        private static bool IsAgeRequirementsEveryone() {

            // The all-ages check reads the config each call, so every path below follows the
            // current setting.
            return AgeRequirements.EVERYONE == ConfigService.instance.general.AGE_REQUIREMENTS;
        }

        /// <summary>
        /// キャラのディレクトリ名を取得する
        /// </summary>
        private static string GetCharaDir(int charaId) {

            // All-ages builds use a separate folder per character, for example 1001 becomes
            // "1001_everyone".
            return (false == IsAgeRequirementsEveryone()) ?
                charaId.ToString() :
                charaId.ToString() + "_everyone";
        }

        /// <summary>
        /// カードアイコンのパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaIconPath(int charaId)
        {
            return string.Format ("Characters/{0}/icon.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードアイコンPATH(Damaged)を取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaDamagedIconPath(int charaId)
        {
            // All-ages builds have no damaged icon, so the normal icon path is returned instead.
            return (false == IsAgeRequirementsEveryone()) ?
                string.Format ("Characters/{0}/icon_damaged.png", GetCharaDir(charaId)) :
                GetCharaIconPath(charaId);
        }

        /// <summary>
        /// カードリザルトのパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaResultPath(int charaId)
        {
            return string.Format("Characters/{0}/result.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードリザルトPATH(Damaged)を取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaDamagedResultPath(int charaId)
        {
            // All-ages builds fall back to the normal result image, since no damaged variant is
            // used there.
            return (false == IsAgeRequirementsEveryone()) ?
                string.Format("Characters/{0}/result_damaged.png", GetCharaDir(charaId)) :
                GetCharaResultPath (charaId);
        }

        /// <summary>
        /// カードサインのパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaSignPath(int charaId)
        {
            return string.Format("Characters/{0}/sign.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードのFullパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaFullPath(int charaId)
        {
            return string.Format ("CharactersFull/{0}/full.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードのFullパス（Damaged）を取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaDamagedFullPath(int charaId)
        {
            // All-ages builds fall back to the normal full image in place of the damaged one.
            return (false == IsAgeRequirementsEveryone()) ?
                string.Format("CharactersFull/{0}/full_damaged.png", GetCharaDir(charaId)) :
                GetCharaFullPath (charaId);
        }

        /// <summary>
        /// カードのKOパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaKoPath(int charaId)
        {
            return string.Format("CharactersKo/{0}/chara_ko.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードのコレクションパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaCollectionPath(int charaId)
        {
            return string.Format("CharactersCollection/{0}/collection.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// カードのコレクションパス（Damaged）を取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaCollectionDamagedPath(int charaId)
        {
            // All-ages builds fall back to the normal collection image in place of the damaged
            // one.
            return (false == IsAgeRequirementsEveryone()) ?
                string.Format("CharactersCollection/{0}/collection_damaged.png", GetCharaDir(charaId)) :
                GetCharaCollectionPath (charaId);
        }
        /// <summary>
        /// カードストーリーのパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <returns>パス</returns>
        public static string GetCharaStoryPath(int charaId)
        {
            return string.Format ("CharactersStory/{0}/charastory.png", GetCharaDir(charaId));
        }

        /// <summary>
        /// Gets the chara chat full path.
        /// </summary>
        /// <returns>The chara chat full path.</returns>
        /// <param name="charaId">Chara identifier.</param>
        /// <param name="faceName">Face name.</param>
        public static string GetCharaChatFullPath(int charaId, string faceName)
        {
            // Only the exact face name "damaged" picks the damaged image; any other value,
            // including null, gives the normal one.
            return ("damaged" != faceName) ?
                GetCharaFullPath (charaId) :
                GetCharaDamagedFullPath (charaId);
        }

        /// <summary>
        /// Gets the chara chat icon path.
        /// </summary>
        /// <returns>The chara chat icon path.</returns>
        /// <param name="charaId">Chara identifier.</param>
        /// <param name="faceName">Face name.</param>
        public static string GetCharaChatIconPath(int charaId, string faceName)
        {
            // Same rule as the full path: only "damaged" selects the damaged icon.
            return ("damaged" != faceName) ?
                GetCharaIconPath (charaId) :
                GetCharaDamagedIconPath (charaId);
        }

        /// <summary>
        /// 3Dカードのパスを取得する
        /// </summary>
        /// <param name="card">カード生データ</param>
        /// <param name="motion">動き（idle,atk,dmg,wlp）</param>
        /// <param name="direction">向き（back,front,enemy）</param>
        /// <returns>カードのパス</returns>
        public static string GetChara3DPath(Card card, string motion = "idle", string direction = "enemy")
        {
            long jobRank = 0;
            long weaponId = 0;
            bool commonImaged = false;

            // A costume, when present, supplies the weapon ID, common flag and rank in place of
            // the card's own values.
            if (null == card.costume)
            {
                weaponId = card.weaponId;
                commonImaged = card.commonImaged;

                if (false == card.commonImaged)
                {
                    // A rank of zero or less falls back to the base rank.
                    jobRank = (card.jobRank <= 0L) ? card.baseJobRank : card.jobRank;
                }
            }
            else
            {
                weaponId = card.costumeId;
                commonImaged = card.costumeCommonImaged;

                if (false == card.costumeCommonImaged)
                {
                    jobRank = card.costumeJobRank;
                }
            }

            // Long values are cast to int here, so IDs above int range would wrap.
            return GetChara3DPath ((int)card.cardId, card.hash, (int)weaponId, (int)jobRank, motion, direction, commonImaged);
        }

        /// <summary>
        /// 3Dカードのパスを取得する
        /// </summary>
        /// <param name="card">カード生データ</param>
        /// <param name="motion">動き（idle,atk,dmg,wlp）</param>
        /// <param name="direction">向き（back,front,enemy）</param>
        /// <returns>カードのパス</returns>
        public static string GetChara3DPath(JsonDictionary card, string motion = "idle", string direction = "enemy")
        {
            // Wraps the raw data in a Card so both overloads build the path the same way.
            return GetChara3DPath(new Card(card), motion, direction);
        }

        /// <summary>
        /// 3Dカードのパスを取得する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        /// <param name="hash">カードHASH</param>
        /// <param name="jobRank">職業ランク</param>
        /// <param name="weaponId">武器ID</param>
        /// <param name="motion">動き（idle,atk,dmg,wlp）</param>
        /// <param name="direction">向き（back,front,enemy）</param>
        /// <param name="commonImaged">共通カードかどうか</param>
        /// <returns>カードのパス</returns>
        public static string GetChara3DPath(int charaId, string hash, int weaponId, int jobRank, string motion, string direction, bool commonImaged)
        {
            // common_imaged == 1のカードは、ランク表記が入っていないためrankがあっても別のパスの可能性がある
            if (0 == jobRank || true == commonImaged)
            {
                // ランク表記がないcardIdの場合
                return string.Format ("img/character/{0}_{1}/{2}/{3}_{4}.png", charaId, hash, direction, weaponId, motion);
            }
            else
            {
                // Ranked path puts the rank before the weapon, for example 12, "ab", "enemy", rank
                // 3, weapon 50, "idle" gives "img/character/12_ab/enemy/3_50_idle.png".
                return string.Format ("img/character/{0}_{1}/{2}/{3}_{4}_{5}.png", charaId, hash, direction, jobRank, weaponId, motion);
            }
        }

        /// <summary>
        /// アイテムアイコンのパスを取得する
        /// </summary>
        /// <param name="itemImageId">アイテム画像ID</param>
        /// <returns>パス</returns>
        public static string GetItemIconPath(int itemImageId)
        {
            // Item icons carry a fixed "_1" suffix, for example 200 gives
            // "Shared/Items/200_1.png".
            return string.Format ("Shared/Items/{0}_1.png", itemImageId.ToString ());
        }

        /// <summary>
        /// バトルコインアイコンのパスを取得する
        /// </summary>
        /// <returns>パス</returns>
        public static string GetBattleCoinIconPath()
        {
            return "Shared/Items/battle_coin.png";
        }

        /// <summary>
        /// 装備アイコンのパスを取得する
        /// </summary>
        /// <param name="equipmentIconId">装備アイコンID</param>
        /// <returns>パス</returns>
        public static string GetEquipmentIconPath(int equipmentIconId)
        {
            return string.Format("Shared/Equipments/{0}_1.png", equipmentIconId.ToString ());
        }
        
        /// <summary>
        /// 商品アイコン取得
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        public static string GetItemShopIconPath(int imageId)
        {
            return string.Format("Shared/ShopItems/{0}.png", imageId.ToString ());
        }
        
        /// <summary>
        /// 錬金アイコンのパスを取得する
        /// </summary>
        /// <param name="recipeImageId">錬金画像ID</param>
        /// <returns>パス</returns>
        public static string GetRecipeIconPath(int recipeImageId)
        {
            return string.Format("Shared/Recipes/{0}_1.png", recipeImageId.ToString ());
        }
        
        /// <summary>
        /// アビリティアイコンのパスを取得する
        /// </summary>
        /// <param name="ability">アビリティ名</param>
        /// <returns>パス</returns>
        public static string GetAbilityIconPath(string ability)
        {
            return string.Format("Shared/Abilities/{0}.png", ability);
        }

        /// <summary>
        /// 所持物アイコンのパスを取得する
        /// </summary>
        /// <param name="itemName">所持物名</param>
        /// <returns>パス</returns>
        public static string GetHeaderItemIconPath(string itemName)
        {
            return string.Format("Shared/HeaderIcons/{0}.png", itemName);
        }

        /// <summary>
        /// スキル名画像のパスを取得する
        /// </summary>
        /// <param name="direction">second,third</param>
        /// <param name="skillId">スキルID</param>
        /// <returns>パス</returns>
        public static string GetSkillNameImagePath(string direction, long skillId)
        {
            // The direction argument becomes a folder, for example "second" and 7 give
            // "Shared/Skills/second/7.png".
            return string.Format("Shared/Skills/{0}/{1}.png", direction, skillId);
        }
           
        /// <summary>
        /// 各パート画像取得
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static string GetMainQuestPartImagesPath(int partId, bool locked = false)
        {
            if (true == locked) {
                // Locked parts use the "_com" image variant.
                return string.Format ("Shared/QuestTitles/part/{0}_com.png", partId);
            }
            
            return string.Format("Shared/QuestTitles/part/{0}.png", partId);
        }
        
        /// <summary>
        /// メインクエストタイトル地図画像取得
        /// </summary>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public static string GetMainQuestTitleImagesPath(int chapterId, bool locked = false)
        {
            if ( true == locked ) {
                // Chapter IDs are padded to three digits, for example 5 gives "main/005.png", or
                // "005_com.png" when locked.
                return string.Format ("Shared/QuestTitles/main/{0:000}_com.png", chapterId);
            }

            return string.Format("Shared/QuestTitles/main/{0:000}.png", chapterId);
        }

        /// <summary>
        /// Gets the event quest title images path.
        /// </summary>
        /// <returns>The event quest title images path.</returns>
        /// <param name="questId">Quest identifier.</param>
        public static string GetEventQuestTitleImagesPath(int questId)
        {
            return string.Format("Shared/QuestTitles/event/{0}.png", questId);
        }

        /// <summary>
        /// リザルト画面ボス画像取得
        /// </summary>
        /// <param name="bossId"></param>
        /// <returns></returns>
        public static string GetLargeBossResultBossPath(int bossId)
        {
            // The boss ID is both folder and file name, for example 3 gives
            // "LargeBoss/result_boss/3/3.png".
            return string.Format("LargeBoss/result_boss/{0}/{0}.png", bossId);
        }
        
        /// <summary>
        /// リザルト画面タイトルテキスト画像取得
        /// </summary>
        /// <param name="bossId"></param>
        /// <returns></returns>
        public static string GetLargeBossResultTitlePath(int bossId)
        {
            return string.Format("LargeBoss/result_title/{0}/{0}.png", bossId);
        }
        
        /// <summary>
        /// あそびかた画像取得
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static string GetLargeBossHowtoPath(int page)
        {
            // The howto pages use JPG, while their extra images below use PNG.
            return string.Format("LargeBoss/howto/page{0}/page{0}.jpg", page);
        }

        /// <summary>
        /// Gets the large boss howto extra image path.
        /// </summary>
        /// <returns>The large boss howto extra image path.</returns>
        /// <param name="page">Page.</param>
        /// <param name="name">Name.</param>
        public static string GetLargeBossHowtoExtraImagePath(int page, string name)
        {
            return string.Format("LargeBoss/howto/page{0}/{1}.png", page, name);
        }

        /// <summary>
        /// Gets the type select button off.
        /// </summary>
        /// <returns>The type select button off.</returns>
        /// <param name="typeName">Type name.</param>
        public static string GetLargeBossTypeSelectButtonOff(string typeName)
        {
            return string.Format("LargeBoss/TypeSelectButton/{0}_off.png", typeName);
        }

        /// <summary>
        /// Gets the type select button selected.
        /// </summary>
        /// <returns>The type select button selected.</returns>
        /// <param name="typeName">Type name.</param>
        public static string GetLargeBossTypeSelectButtonSelected(string typeName)
        {
            return string.Format("LargeBoss/TypeSelectButton/{0}_selected.png", typeName);
        }

        /// <summary>
        /// Gets the type select selected icon.
        /// </summary>
        /// <returns>The type select selected icon.</returns>
        /// <param name="typeName">Type name.</param>
        public static string GetLargeBossTypeSelectedIcon(string typeName)
        {
            return string.Format("LargeBoss/TypeSelectedIcon/icon_{0}.png", typeName);
        }                       

        /// <summary>
        /// 各イメージパスを取得
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string GetTorvatraLoadingBannerPath(int Id)
        {
            // Android banner, with the ID as folder and file name; iOS uses a separate root
            // folder.
            return string.Format("LoadingBanner_android/{0}/{0}.jpg", Id);
        }
        
        /// <summary>
        /// 各イメージパスを取得
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string GetiOSLoadingBannerPath(int Id)
        {            
            return string.Format("LoadingBanner_ios/{0}/{0}.jpg", Id);
        }
        
        /// <summary>
        /// 各イメージパスを取得
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string GetTorvatraPosterPath(int Id)
        {
            return string.Format("Poster_android/{0}/{0}.jpg", Id);
        }
        
        /// <summary>
        /// 各イメージパスを取得
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string GetiOSPosterPath(int Id)
        {            
            return string.Format("Poster_ios/{0}/{0}.jpg", Id);
        }

        /// <summary>
        /// Gets the magic shop banner path.
        /// </summary>
        /// <returns>The magic shop banner path.</returns>
        /// <param name="Id">Identifier.</param>
        public static string GetMagicShopBannerPath (int Id)
        {
            return string.Format ("MagicShopBanner/{0}/{0}.jpg", Id);
        }

        public static string GetBgmPlayerTitlePath (int Id)
        {
            // The ID is used in both folder and file name, for example 4 gives
            // "BgmPlayer/BgmTitle/bgm_4/bgm_4.png".
            return string.Format("BgmPlayer/BgmTitle/bgm_{0}/bgm_{0}.png", Id);
        }
        /// <summary>
        /// 各イメージパスを取得 
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public static string GetMenuEventButtonPath(int  eventId)
        {
            return string.Format("EventMenuButton/{0}/{0}.png",  eventId);
        }
        
        /// <summary>
        /// ミッションアイコン取得
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMissionImagePath(string folderName, string fileName)
        {
            return string.Format ("Shared/Mission/{0}/{1}.png", folderName, fileName);
        }
        
        
        /// <summary>
        /// イベントバトル用イメージパスを取得
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public enum EventImageTypes
        {
            PNG,
            JPG
        }
        public static string GetEventImagePath(int EventID, string fileName, EventImageTypes _type = EventImageTypes.PNG)
        {
            string extention = ".png";
            // The default branch is unreachable for defined values and keeps PNG for any
            // out-of-range cast.
            switch (_type) {
                case EventImageTypes.PNG:
                    extention = ".png";
                    break;                
                case EventImageTypes.JPG:
                    extention = ".jpg";
                    break;
                default :
                    extention = ".png";
                    break;
            }
                    
            
            // fileName is joined in directly, so any braces in it are read as format items and can
            // make Format throw.
            return string.Format("EventImages/{0}/" + fileName + extention, EventID);
        }

        /// <summary>
        /// Gets the event campaign path.
        /// </summary>
        /// <returns>The event campaign path.</returns>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="view">If set to <c>true</c> view.</param>
        /// <param name="fileName">文言</param>
        public static string GetEventCampaignPath(string eventId, string view, string fileName)
        {
            // view and fileName are joined with an underscore, for example "top" and "a" give
            // "top_a.png".
            return string.Format("CampaignImages/{0}/{1}_{2}.png", eventId, view, fileName);
        }

        /// <summary>
        /// ガチャトップ用イメージパスを取得
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        public static string GetGachaImagePath(string imageId)
        {
            return string.Format("GachaImages/{0}/{0}.png", imageId);
        }
        
        /// <summary>
        /// シルバーフェザー枚数画像
        /// </summary>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static string GetGachaImageSilverFeatherPath(int quantity)
        {
            // The quantity picks the folder, for example 10 gives
            // "silverfeather_10/silverfeather_10.png".
            return string.Format("GachaImages/silverfeather_{0}/silverfeather_{0}.png", quantity);
        }
        
        /// <summary>
        /// specialgacha用イメージパスを取得
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static string GetSpecialEnvelopesImagePath(string imageName, int _type)
        {
            // The type number is appended to the name with no separator, for example "x" and 2
            // give "SpecialEnvelopes/x/x2.png".
            return string.Format("SpecialEnvelopes/{0}/{0}{1}.png", imageName, _type);
        }
        
        /// <summary>
        /// ガチャTopに表示するイメージパスを取得
        /// </summary>
        public static string GetShopTabPath(string ShopID, string on_off)
        {
            // on_off is the state suffix of the tab image.
            return string.Format ("Shared/ShopExtraImages/tab_{0}/tab_{0}_{1}.png", ShopID, on_off);
        }
        
        /// <summary>
        /// ガチャトップに表示するイメージパスを取得
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        public static string GetShopResourcePath(string imageId)
        {
            return string.Format("Shared/ShopExtraImages/res_{0}/res_{0}.png", imageId);
        }        
        
        /// <summary>
        /// アチーブメントトロフィー画像取得
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        public static string GetAchievementFigurePath(string imageId, string _size)
        {
            // The size string is appended to the root folder name, for example "L" gives
            // "AchievementFigureL/...".
            return string.Format ("AchievementFigure{1}/{0}/{0}.png", imageId, _size);
        }
        
        /// <summary>
        /// アチーブメントシリーズ画像取得
        /// </summary>
        /// <param name="imageId"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        public enum AchievementSpecialFigureType
        {
            xlarge,
            xlarge_and,
            xlarge_ios
        }
        public static string GetAchievementSpecialFigurePath(string imageId, string _size, AchievementSpecialFigureType _type = AchievementSpecialFigureType.xlarge)
        {                        
            switch (_type) {
                case AchievementSpecialFigureType.xlarge_and:
                    return string.Format ("AchievementFigure{1}/{0}/xlarge_and.png", imageId, _size);
                case AchievementSpecialFigureType.xlarge_ios:
                    return string.Format ("AchievementFigure{1}/{0}/xlarge_ios.png", imageId, _size);
                // Any other value, including xlarge, gives the plain xlarge image.
                default :
                    return string.Format ("AchievementFigure{1}/{0}/xlarge.png", imageId, _size);
            }
        }           

        /// <summary>
        /// Gets the quest book charastory part path.
        /// </summary>
        /// <returns>The quest book charastory part path.</returns>
        /// <param name="jobId">Job identifier.</param>
        public static string GetQuestBookCharastoryPartPath(int jobId)
        {
            return string.Format("QuestBook/charastory_part/{0}.png", jobId);
        }

        /// <summary>
        /// Gets the quest book event part path.
        /// </summary>
        /// <returns>The quest book event part path.</returns>
        /// <param name="year">Year.</param>
        public static string GetQuestBookEventPartPath(int year)
        {
            return string.Format("QuestBook/event_part/event_{0}.png", year);
        }

        /// <summary>
        /// Gets the quest book event chapter path.
        /// </summary>
        /// <returns>The quest book event chapter path.</returns>
        /// <param name="specialQuestId">Special quest identifier.</param>
        public static string GetQuestBookEventChapterPath(int specialQuestId)
        {
            return string.Format("QuestBook/event_chapter_select/{0}.png", specialQuestId);
        }

        /// <summary>
        /// ダンジョン背景画像取得
        /// </summary>
        /// <returns>The dungeon map sheet path.</returns>
        /// <param name="imageName">Image name.</param>
        public static string GetDungeonMapSheetPath(string imageName)
        {
            return string.Format("Dungeon_Map/{0}/{0}.png", imageName);
        }

        /// <summary>
        /// ダンジョン上のキャラクターアイコン画像取得
        /// </summary>
        /// <param name="imageName">Image name.</param>
        public static string GetDungeonCharacterPath(string imageName)
        {
            return string.Format("Dungeon_Chara/{0}/{0}.png", imageName);
        }

        /// <summary>
        /// ダンジョン上の宝箱やイベント発生ポイントの画像取得
        /// </summary>
        /// <param name="imageName">Image name.</param>
        public static string GetDungeonObjectPath(string imageName)
        {
            return string.Format("Dungeon_Object/{0}/{0}.png", imageName);
        }

        /// <summary>
        /// ダンジョン天候画像取得
        /// </summary>
        /// <param name="imageName">Image name.</param>
        /// <param name="_isfont">文字付きの画像取得</param>
        public static string GetDungeonWeatherIconPath(string imageName, bool _isfont = false)
        {
            // Text-bearing icons have no prefix; plain icons use the "sp_" prefix.
            if( _isfont == true )
            {
                return string.Format("Dungeon_Icons/Weather/{0}.png", imageName);
            }
            else
            {
                return string.Format("Dungeon_Icons/Weather/sp_{0}.png", imageName);
            }            
        }

        /// <summary>
        /// ダンジョン時間帯画像取得
        /// </summary>
        /// <param name="imageName">Image name.</param>
        /// <param name="_isfont">文字付きの画像取得</param>
        public static string GetDungeonTimeZoneIconPath(string imageName, bool _isfont = false)
        {
            // Same rule as weather icons: "sp_" marks the icon without text.
            if( _isfont == true )
            {
                return string.Format("Dungeon_Icons/TimeZone/{0}.png", imageName);
            }
            else
            {
                return string.Format("Dungeon_Icons/TimeZone/sp_{0}.png", imageName);
            }            
        }

        /// <summary>
        /// Gets the dungeon howto path.
        /// </summary>
        /// <returns>The dungeon howto path.</returns>
        /// <param name="page">Page.</param>
        public static string GetDungeonHowtoPath(int page)
        {
            return string.Format("Dungeon/howto/page{0}/page{0}.jpg", page);
        }

        /// <summary>
        /// Gets the dungeon howto extra image path.
        /// </summary>
        /// <returns>The dungeon howto extra image path.</returns>
        /// <param name="page">Page.</param>
        /// <param name="name">Name.</param>
        public static string GetDungeonHowtoExtraImagePath(int page, string name)
        {
            return string.Format("Dungeon/howto/page{0}/{1}.png", page, name);
        }
        
        /// <summary>
        /// 宝物アイコンのパスを取得する
        /// </summary>
        /// <param name="itemImageId">アイテム画像ID</param>
        /// <returns>パス</returns>
        public static string GetTreasureIconPath(int itemImageId)
        {
            // Treasure, expander and rune icons follow the same "<id>_1.png" naming as items.
            return string.Format ("Shared/treasure/{0}_1.png", itemImageId.ToString ());
        }

        /// <summary>
        /// 拡張器アイコンのパスを取得する
        /// </summary>
        /// <param name="itemImageId">アイテム画像ID</param>
        /// <returns>パス</returns>
        public static string GetExpanderIconPath(int itemImageId)
        {
            return string.Format ("Shared/expander/{0}_1.png", itemImageId.ToString ());
        }

        /// <summary>
        /// ルーンアイコンのパスを取得する
        /// </summary>
        /// <param name="itemImageId">アイテム画像ID</param>
        /// <returns>パス</returns>
        public static string GetRuneIconPath(int itemImageId)
        {
            return string.Format ("Shared/rune/{0}_1.png", itemImageId.ToString ());
        }
    }
}
