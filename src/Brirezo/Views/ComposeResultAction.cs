/*
 * Shows the outcome of a synthesis from the server reply: new name, job, stats, level gauge and
 * any extension ranks gained. OnViewLoad splits the reply into diff and card and preloads only the
 * level-up, extension and rank movies that will be needed. OnViewAdd picks one of three paths by
 * what diff contains. Each path ends in Initialize, directly or through ExtensionAnimation, which
 * sets the final gauge and bonus panel and enables next. Skip jumps to that end state, and next
 * returns to ComposeAction for the same card.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using Or.Serialization;

namespace Brirezo.Views
{
    using Commands;
    using Core;
    using Models;
    using Net;
    using Queries;
    using Types;

    public class ComposeResultAction : Core.Action<ComposeResultView>
    {
        /// <summary>遷移時の引数クラス</summary>
        public class Args : ActionArgs
        {
            public readonly Card            composeCard;
            public readonly JsonDictionary  synthesizeInfo;

            // コンストラクタ
            public Args(
                Card            composeCard,
                JsonDictionary  synthesizeInfo
            )
            {
                this.composeCard    = composeCard;
                this.synthesizeInfo = synthesizeInfo;
            }
        }
        // 引数
        ComposeResultAction.Args        m_args;
        /// <summary>
        /// What changed in this synthesis: level is used as the number of levels gained and
        /// extension_count as the number of ranks gained.
        /// </summary>
        JsonDictionary m_diff;
        /// <summary>
        /// Card state after synthesis, supplying the final exp, names, job and extension count.
        /// </summary>
        JsonDictionary m_card;

        // スキップしたかどうか
        bool m_skipClicked = false;


        /// <summary>
        /// 起動イベント.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as ComposeResultAction.Args;

            // ボイス読み込み
            yield return engine.sound.Voice.LoadVoiceWait(new int[] { (int)m_args.composeCard.cardId }, new[] { "v012" });

            // 画像
            view.charaImg.Load(Helpers.ImageHelper.GetCharaFullPath((int)m_args.composeCard.cardId));

            // LVUP
            var lwfPath = "lwf/sp_compose_bonus.lwfdata/sp_compose_bonus";
            // Both halves of the reply are kept for OnViewAdd, the animations and Initialize.
            m_diff = (JsonDictionary)m_args.synthesizeInfo["diff"];
            m_card = (JsonDictionary)m_args.synthesizeInfo["card"];

            // Movies are loaded only for the effects this reply needs.
            if (m_diff.ContainsKey("level"))
            {
                view.levelupPlayer.Load(lwfPath);
            }
            // 開花
            if (m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
            {
                view.extensionPlayer.Load(lwfPath);

                // ランク
                for (int i = (int)m_card["extension_count"] - (int)m_diff["extension_count"]; i < (int)m_card["extension_count"]; i++)
                {
                    // Only the players for ranks gained now are loaded: card extension_count 3
                    // with diff 2 loads players 1 and 2.
                    view.rankUpPlayers[i].Load(lwfPath);
                }
            }

            // 名前関連
            if (!string.IsNullOrEmpty((string)m_card["honor_name"]))
            {
                view.honorName.text = (string)m_card["honor_name"];
                view.honorName.gameObject.SetActive(true);
            }
            view.charaName.text = (string)m_card["fullname"];

            var masterJobList = engine.master.Get<Jobs>();
            // The job name comes from the master row matching both job_id and job_rank of the new
            // card.
            view.jobName.text = masterJobList.rows.Where(i => i.jobId == (long)m_card["job_id"] && i.jobRank == (long)m_card["job_rank"]).FirstOrDefault().jobName;

            view.jobIcon.jobId = (int)m_args.composeCard.jobId;

            // ステータス
            view.unitStatus.gaugeUI.jobRankStars.Refresh(m_args.composeCard.jobRank, m_args.composeCard.maxJobRank);
            view.normalStatus.SetCharaStatus(m_args.synthesizeInfo);

            // Kept disabled until Initialize shows the final values.
            view.nextButton.interactable = false;
        }

        /// <summary>
        /// 表示時.
        /// </summary>
        void OnViewAdd()
        {
            // アニメーション
            if (m_diff.ContainsKey("level"))
            {
                // The level key alone picks the gauge path; a null level value ends that coroutine
                // on its first pass.
                StartCoroutine(LevelBarAnimation());
            }
            else if (m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
            {
                // Extension without a level skips the gauge animation; ExtensionAnimation calls
                // Initialize itself.
                ExtensionAnimation();
            }
            else
            {
                // With neither change, the gauge still moves from the old ratio to the new one.
                StartCoroutine(LevelBarAnimationNoLevelUp());
            }

            //　次へ
            view.nextButton.onClick.AddListener(() =>
            {
                OnClickNextButton();
            });

            // スキップ
            view.skipButton.onClick.AddListener(() =>
            {
                OnClickSkipButton();
            });
        }

        /// <summary>
        /// The off, light and on states each hold for one second, and each step starts as a new
        /// coroutine, so StopAllCoroutines would cut the chain.
        /// </summary>
        IEnumerator PlayRankOff(LWF.Movie movie)
        {
            movie.GotoAndStop("off");
            yield return new WaitForSeconds(1.0f);

            StartCoroutine(PlayRankLight(movie));
        }

        IEnumerator PlayRankLight(LWF.Movie movie)
        {
            movie.GotoAndStop("light");
            yield return new WaitForSeconds(1.0f);

            StartCoroutine(PlayRankOn(movie));
        }

        IEnumerator PlayRankOn(LWF.Movie movie)
        {
            movie.GotoAndStop("on");
            yield break;
        }

        /// <summary>
        /// 初期化処理.
        /// </summary>
        void Initialize()
        {
            // A Card built from the post-synthesis dictionary supplies the derived ratio, level,
            // exp and tint.
            var dummyCard = new Models.Card((JsonDictionary)m_card);

            view.normalStatus.SetBonusStatus(m_args.synthesizeInfo);

            // 合成対象カードのゲージ, レベル、経験値量表示
            view.unitStatus.gaugeUI.gaugeValue = dummyCard.expRatio;
            view.unitStatus.gaugeUI.lv = (int)dummyCard.level;
            view.unitStatus.gaugeUI.exp = (int)dummyCard.exp;
            view.unitStatus.gaugeUI.tint = dummyCard.tintExpGauge;

            // 開花
            if (m_card.ContainsKey("extensions") && m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
            {
                // The bonus panel is shown only when the new card has an extensions list and diff
                // has a non-null extension count.
                view.bonus.gameObject.SetActive(true);
                view.bonus.Initialize(((JsonCollection)m_card["extensions"]),m_card,m_diff);
            }
            else
            {
                view.bonus.gameObject.SetActive(false);
            }
            
            // Next becomes usable only once the final values are on screen.
            view.nextButton.interactable = true;
        }

        void OnClickNextButton()
        {
            // 次へ
            var args = new ComposeAction.Args(m_args.composeCard.cardSeqId);
            // Returns to the compose screen for the same card, by its sequence id.
            dispatcher.MoveAction<ComposeAction>(args);
        }

        /// <summary>
        /// Moves the gauge from the pre-synthesis ratio toward the final ratio in steps of 0.01,
        /// every 0.01 seconds.
        /// </summary>
        IEnumerator LevelBarAnimationNoLevelUp()
        {
            var end = false;
            // The gauge starts at the card's old ratio and level, while exp already shows the new
            // value.
            view.unitStatus.gaugeUI.gaugeValue = m_args.composeCard.expRatio;
            view.unitStatus.gaugeUI.lv = (int)m_args.composeCard.level;
            view.unitStatus.gaugeUI.exp = (int)m_card["exp"];

            var dummyCard = new Models.Card(m_card);
            var endMin = 1.0f;
            var endMax = 99.0f;
            var gSpeed = 0.01f;
            var gWait = 0.01f;

            // 最終的な経験値割合
            var endExpPer = ((float)dummyCard.exp - (float)dummyCard.baseExp) / ((float)dummyCard.nextExp - (float)dummyCard.baseExp) * 100.0f;

            // The target percent is clamped to 1..99, so the bar never ends empty or full. Exp
            // 150, base 100 and next 200 give 50, a limit of 0.5.
            if (endExpPer <= endMin)
            {
                endExpPer = endMin;
            }
            else if (endExpPer >= endMax)
            {
                endExpPer = endMax;
            }

            // ゲージ調整　経験値割合
            var limit = endExpPer * 0.01f;

            // Bar Gauge
            while (!end)
            {
                var gVal = view.unitStatus.gaugeUI.gaugeValue;
                gVal = gVal + gSpeed;
                // If the gauge already starts past the limit, the first pass sets it to the limit,
                // moving it back.
                if (gVal >= limit)
                {
                    view.unitStatus.gaugeUI.gaugeValue = limit;
                    end = true;
                }
                else
                {
                    view.unitStatus.gaugeUI.gaugeValue = gVal;
                }
                yield return new WaitForSeconds(gWait);
            }

            // 開花
            if (!m_skipClicked)
            {
                // Without a skip, this coroutine goes on to the extension effect or straight to
                // Initialize.
                if (m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
                {
                    ExtensionAnimation();
                }
                else
                {
                    Initialize();
                }
            }
        }

        IEnumerator LevelBarAnimation()
        {
            var end = false;
            view.unitStatus.gaugeUI.gaugeValue = m_args.composeCard.expRatio;
            view.unitStatus.gaugeUI.lv = (int)m_args.composeCard.level;
            view.unitStatus.gaugeUI.exp = (int)m_card["exp"];

            // 最終的な経験値割合
            var endExp = 1.0f;

            // A next_exp of 0 leaves the target at 1.0 and ends before the loop, so no level-up
            // effect plays.
            if ((int)m_card["next_exp"] != 0)
            {
                // The target is rounded down to a tenth: exp 450 with next_exp 1000 gives 0.4.
                endExp = Mathf.Floor((float)((double)m_card["exp"] / (double)m_card["next_exp"]) * 10.0f) / 10.0f;
            }
            else
            {
                endExp = 1.0f;
                end = true;
            }

            var levelupCount = 0;
            var movie = view.levelupPlayer.AttachMovie("levelUp_conposeMC");

            while (!end)
            {
                // A level entry that is present but null ends the loop on its first pass.
                if (m_diff.ContainsKey("level") && m_diff["level"] != null)
                {
                    // プログレスバー計算
                    view.unitStatus.gaugeUI.gaugeValue += 0.025f;
                    // Each full bar counts as one level. The voice plays only on the first level,
                    // while the sound and movie play on each. The level shown is the old level
                    // plus the count, and the bar restarts from 0.
                    if (view.unitStatus.gaugeUI.gaugeValue >= 1.0f)
                    {
                        if (levelupCount == 0)
                        {
                            engine.sound.Voice.Play((int)m_args.composeCard.cardId, "v012", true);
                        }
                        engine.sound.Se.Play(SystemSoundType.Codes.BUILDING_LVUP, true);
                        movie.GotoAndPlay(1);
                        levelupCount += 1;
                        view.unitStatus.gaugeUI.lv = (int)m_args.composeCard.level + levelupCount;
                        view.unitStatus.gaugeUI.gaugeValue = 0;
                    }
                    // プログレスバーが止まる条件
                    if (view.unitStatus.gaugeUI.gaugeValue >= endExp && levelupCount == (int)m_diff["level"])
                    {
                        // Stops only after every gained level has been shown and the bar has
                        // reached the target; two levels with a target of 0.4 mean two full fills,
                        // then 0.4.
                        end = true;
                    }
                }
                else
                {
                    end = true;
                }
                yield return new WaitForSeconds(0.01f);
            }

            // 開花
            if (!m_skipClicked)
            {
                if (m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
                {
                    ExtensionAnimation();
                }
                else
                {
                    Initialize();
                }
            }
        }

        void OnClickSkipButton()
        {
            // スキップしたら止める
            if (m_skipClicked)
            {
                return;
            }

            // Set before the extension check, so even an ignored skip blocks later ones.
            m_skipClicked = true;

            // 開花中は無視
            if (view.extensionPlayer.currentMovie != null)
            {
                // Once the extension movie is attached, the result is already being shown and skip
                // is ignored.
                return;
            }

            // Stops the running gauge coroutine before jumping to its end state.
            StopAllCoroutines();

            // 開花
            if (m_diff.ContainsKey("extension_count") && m_diff["extension_count"] != null)
            {
                ExtensionAnimation();
            }
            else
            {
                Initialize();
            }
        }

        void ExtensionAnimation()
        {
            // 開花中は無視
            if (view.extensionPlayer.currentMovie != null)
            {
                // A movie already on the extension player means the effect has started, so it
                // starts only once.
                return;
            }

            // 開花
            var extensionMovie = view.extensionPlayer.AttachMovie("kakusei_bonusMC");
            extensionMovie.GotoAndPlay(1);

            // ランク
            for (int i = (int)m_card["extension_count"] - (int)m_diff["extension_count"]; i < (int)m_card["extension_count"]; i++)
            {
                // Each newly gained rank runs its own off, light, on chain, all at the same time.
                var movie = view.rankUpPlayers[i].AttachMovie("rankMC");
                StartCoroutine(PlayRankOff(movie));
            }
            // Initialize runs right away without waiting for the effects, so next becomes usable
            // while they play.
            Initialize();
        }
    }
}
