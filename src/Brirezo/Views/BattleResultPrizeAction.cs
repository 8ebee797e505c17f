/*
 * Drives the battle result screen that counts up experience and resources and lays out dropped
 * prize icons. OnViewLoad sets the header, either as a numbered quest or as a caption, and reads
 * exp plus five resources from the "prize" JSON into fields. It then deactivates existing icons
 * and reuses or instantiates one per "boxes" entry. OnViewAdd chains count-up animations from
 * those fields, and m_animated decides whether the next button skips them or raises
 * ClickNextButtonEvent. Tapping an icon toggles its selection and an info popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using System.Collections.Generic;
using System.Linq;

using Or.Serialization;

using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.BattleResult;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class BattleResultPrizeAction : Brirezo.Core.Action<BattleResultPrizeView>
    {
        public event System.Action ClickNextButtonEvent = () => { };

        private PrizeIcon m_selectedIcon;

        /// <summary>
        /// False while counters are running: the first next press skips the animations and the
        /// second advances.
        /// </summary>
        private bool m_animated;

        /// <summary>
        /// These stay zero when "prize" or "resource" is absent, so the matching counters animate
        /// to 0.
        /// </summary>
        private int m_exp;
        private int m_money;
        private int m_food;
        private int m_wood;
        private int m_stone;
        private int m_iron;

        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 初期化
            var args = eventData.args as BattleResultAction.Args;
            // A missing questInfo falls back to the caption header, which shows the DUNGEON title
            // image by default.
            if (args.questInfo != null)
            {
                view.resultTitle.Initialize(args.questInfo.stageId, args.questInfo.questName);
            }
            else
            {
                view.resultTitle.Initialize2(args.quest_caption);
            }
            view.nextButton.OnClickAsObservable().Subscribe( _ => OnClickNextButton() );
            view.infoPopupUI.Hide();

            // レスポンスから報酬情報を取得
            if (args.resultJson.ContainsKey("prize"))
            {
                var prizeJson = (JsonDictionary)args.resultJson["prize"];
               
                m_exp = (int)prizeJson["exp"];

                if (prizeJson.ContainsKey("resource"))
                {
                    var resourceJson = (JsonDictionary)prizeJson["resource"];

                    m_money = (int)resourceJson["money"];
                    m_food = (int)resourceJson["food"];
                    m_wood = (int)resourceJson["wood"];
                    m_stone = (int)resourceJson["stone"];
                    m_iron = (int)resourceJson["iron"];
                }
            }

            // Icons already under content are reused in order before any new ones are created. All
            // start deactivated, so leftover icons beyond the box count stay hidden.
            var icons = view.content.GetComponentsInChildren<PrizeIcon>();
            Array.ForEach(icons, icon => icon.Deactivate());

            if (args.resultJson.ContainsKey("boxes"))
            {
                // レスポンスからドロップアイテム情報を取得
                var itemsJson = (JsonCollection)args.resultJson["boxes"];

                // box リストを元にアイテム配置
                // 足りない分は Instantiate してコンテンツにアタッチ
                for (var i = 0; i < itemsJson.Count; i++)
                {
                    PrizeIcon icon = null;

                    // With 3 existing icons and 5 boxes, for example, indexes 0 to 2 reuse those
                    // icons and indexes 3 and 4 get new instances parented under content.
                    if (i < icons.Length)
                    {
                        icon = icons[i];
                    }
                    else
                    {
                        icon = Instantiate(view.prizeIconPrefab);
                        icon.transform.SetParent(view.content.transform);
                        icon.Deactivate();
                    }

                    var itemdic = (JsonDictionary)itemsJson[i];
                    // Treasure entries are not shown on this screen: the slot's icon is hidden.
                    // When there are fewer boxes than existing icons, a fresh deactivated icon is
                    // also created under content and receives no prize.
                    if( itemdic.ContainsKey("treasure")) {
						// 宝ボックス
                        icon.gameObject.SetActive(false);
                        
                        // 表示項目に欠員がある場合はそこにあるボックスに表示する
                        if( itemsJson.Count < icons.Length && i < icons.Length ) {
	                        icon = Instantiate(view.prizeIconPrefab);
	                        icon.transform.SetParent(view.content.transform);
	                        icon.Deactivate();
                        }
					} else {                        
                        // Non-treasure entries get a Prize built from the box entry plus a tap
                        // handler for the info popup.
                        icon.Initialize(new Prize( itemdic ));
                        // iconをタップしたら説明ポップアップ
                        icon.ClickIconEvent += OnClickItemIcon;
                    }
                }
            }
            yield break;
        }

        private void OnViewAdd()
        {
            // Exp counts first, then money, then the four remaining resources start together.
            view.valueExpUI.Play(0, m_exp, 1.0f, () =>
            {
                view.valueMoneyUI.Play(0, m_money, 1.0f, () =>
                {
                    // Counts the four parallel animations. Each completion pre-decrements, so the
                    // last to finish passes 0 and OnCountUp sets m_animated.
                    var remain = 4;

                    view.valueFoodUI.Play(0, m_food, 1.0f, () => OnCountUp(--remain));
                    view.valueWoodUI.Play(0, m_wood, 1.0f, () => OnCountUp(--remain));
                    view.valueStoneUI.Play(0, m_stone, 1.0f, () => OnCountUp(--remain));
                    view.valueIronUI.Play(0, m_iron, 1.0f, () => OnCountUp(--remain));
                });
            });
        }

        private void OnClickNextButton()
        {
            if (m_animated)
            {
                ClickNextButtonEvent();
            }
            else
            {
                // Skip jumps every counter to its end. m_animated is set directly here, so the
                // next press raises ClickNextButtonEvent without waiting for the completion
                // callbacks.
                view.valueExpUI.Skip();
                view.valueMoneyUI.Skip();
                view.valueFoodUI.Skip();
                view.valueWoodUI.Skip();
                view.valueStoneUI.Skip();
                view.valueIronUI.Skip();

                m_animated = true;
            }
        }

        private void OnCountUp(int remain)
        {
            if (remain == 0)
            {
                m_animated = true;
            }
        }
        
        /// <summary>
        /// Tapping the selected icon again deselects it and hides the popup. Tapping another icon
        /// clears every selection under content, selects that icon and shows the popup at its
        /// transform with the prize's category and name.
        /// </summary>
        private void OnClickItemIcon(PrizeIcon icon)
        {
            var selected = icon == m_selectedIcon;
            if (selected)
            {
                icon.Unselect();
                view.infoPopupUI.Hide();
                m_selectedIcon = null;
            }
            else
            {
                var icons = view.content.GetComponentsInChildren<PrizeIcon>();
                Array.ForEach(icons, i => i.Unselect());

                icon.Select();

                var prize = icon.model;
                view.infoPopupUI.Show(icon.transform, prize.category, prize.prizeName);
                m_selectedIcon = icon;
            }
        }
    }
}
