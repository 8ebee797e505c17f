/*
 * Drives the result screen listing treasure boxes. On load it sets the caption header and wires
 * the next button. It shows a warning object when the user status flag
 * is_over_treasure_box_DungeonStart is set. For every "boxes" entry with a "treasure" key it
 * creates a new prize icon under content with a tap handler. Unlike the plain prize screen, no
 * icons are reused and nothing is counted up, so next raises ClickNextButtonEvent at once.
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
    public class BattleResultTreasurePrizeAction : Brirezo.Core.Action<BattleResultTreasurePrizeView>
    {
        public event System.Action ClickNextButtonEvent = () => { };

        private PrizeIcon m_selectedIcon;

        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 初期化
            var args = eventData.args as BattleResultAction.Args;
            view.resultTitle.Initialize2(args.quest_caption);
            view.nextButton.OnClickAsObservable().Subscribe( _ => OnClickNextButton() );

			UserStatus user_status = engine.user.status;
			if( user_status.is_over_treasure_box_DungeonStart ) {
            	view.warningText.SetActive( true );
			} else {
				view.warningText.SetActive( false );
			}

            view.infoPopupUI.Hide();

            // レスポンスから報酬情報を取得
            if (args.resultJson.ContainsKey("prize"))
            {
                var prizeJson = (JsonDictionary)args.resultJson["prize"];
            }

            if (args.resultJson.ContainsKey("boxes"))
            {
                // レスポンスからドロップアイテム情報を取得
                var itemsJson = (JsonCollection)args.resultJson["boxes"];

                // Each entry is cast to JsonDictionary; entries without a "treasure" key get no
                // icon at all.
                foreach (JsonDictionary itemdic in itemsJson) {
                    if( itemdic.ContainsKey("treasure")) {
                        // 宝ボックス
                        var icon = Instantiate(view.prizeIconPrefab);
                        icon.transform.SetParent(view.content.transform);
                        icon.Deactivate();
                        icon.Initialize(new Prize( itemdic ));
                        // iconをタップしたら説明ポップアップ
                        icon.ClickIconEvent += OnClickItemIcon;
                    }
                }
            }
            yield break;
        }

        private void OnClickNextButton()
        {
            ClickNextButtonEvent();
        }

        /// <summary>
        /// Works the same toggle as the prize screen. A second tap on the selected icon deselects
        /// it and hides the popup. Otherwise all icons under content are unselected, this one is
        /// selected, and its category and name are shown in the popup.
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
