/*
 * Manages a fixed set of layoff rows that hold the selected card icons. Filled rows are kept
 * packed toward the end of view.rows, and the code drives list scrolling, button states and
 * equipment popups. Assign toggles an icon in or out. Add fills the last empty row and restarts
 * the AutoScroll coroutine, while Remove clears every row and re-seats the remaining icons so no
 * gaps are left. After each change, UpdateButtonState enables the remove and confirm buttons and
 * reports through CheckAutoSelectButtonEvent whether any empty rows remain. Confirming opens
 * AllUnitBulkLayoffConfirmAction, and a non-cancelled result forwards its cards to
 * RemovedCardsEvent and clears the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Views.AllUnit;
using System;
using UniRx;
using System.Collections;
using UniLinq;

namespace Brirezo.Views
{
    public class AllUnitBulkLayoffAction : Brirezo.Core.Action<AllUnitBulkLayoffView>
    {
        /// <summary>
        /// Target y of the scroll content for the running AutoScroll.
        /// </summary>
        private float ScrollPositionY;
        /// <summary>
        /// Start y for the next AutoScroll. Clear resets it to 0, and Remove and the end of
        /// AutoScroll store the current content y in it.
        /// </summary>
        private float ScrollPositionY_prev;
        /// <summary>
        /// Height of one row in scroll units, used for both the scroll target and the scroll limit.
        /// </summary>
        private float ListIconSize = 90;
        private float BottomBlankSize = 20;
        private float AnmationFrame = 5; // 何フレームでスクロール終了位置に到達するか
        /// <summary>
        /// True for half a second after any of the three buttons is pressed; while it is set,
        /// further presses are dropped.
        /// </summary>
        public bool isButtonClick = false;
        
        public event AllUnitAction.OnRemovedCardsDelegate RemovedCardsEvent;
        public event System.Action<int> autoSelectEvent;
        public event System.Action<bool> CheckAutoSelectButtonEvent;

        private void OnViewAdd()
        {
            view.allRemoveButton.OnClickAsObservable().Subscribe(_ => OnClickAllRemoveButton());
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
            view.AutoSelectButton.OnClickAsObservable().Subscribe(_ => OnClickAutoSelectButton());

            foreach (var bulkRow in view.rows)
            {
                // UpdateButtonState runs again here because the Clear inside Remove reported the
                // state before the icons were re-seated.
                bulkRow.ClickedDeleteButtonEvent += (AllUnitBulkLayoffRow row) => 
                { 
                    Remove(row);
                    this.UpdateButtonState();
                };
                bulkRow.ClickedEquipmentEvent += (AllUnitBulkLayoffRow row, long id) => this.ShowPopup(row, id);
            }
        }

        /// <summary>
        /// Also used inside Remove, so it must leave every row empty and hide the slot-full panel.
        /// </summary>
        public void Clear()
        {
            view.DisablePanel_SlotMax.SetActive(false);
            
            foreach (var row in view.rows)
            {
                row.Clear();
            }

            this.UpdateButtonState();
            ScrollPositionY_prev = 0;
        }

        /// <summary>
        /// Returns true only when the icon was newly added. It returns false both when an icon
        /// already in a row was removed and when Add refused it (duplicate or no empty row). Popups
        /// are hidden only on a successful add.
        /// </summary>
        public bool Assign(CardBoxIconOption icon)
        {
            var row = this.GetAssignedRow(icon);
            if (null != row)
            {
                this.Remove(row);
                this.UpdateButtonState();
                return false;
            }
          
            if (this.Add(icon))
            {
                foreach (var i in view.rows)
                {
                    i.HidePopup();
                }
                this.UpdateButtonState();
                return true;
            }
            return false;
        }

        private void Remove(AllUnitBulkLayoffRow row)
        {
            row.icon.UnSelect();
            row.Clear();

            // Icons are collected after the removed row is cleared, so that row's icon is left
            // out. They are read before Clear wipes the other rows.
            var list = this.GetAssignedRows().
                Select(i => i.icon).
                ToArray();
            this.Clear();

            var rows = this.GetUnAssignedRows();
            // Example with rows r0..r3, icons in r1, r2 and r3, and r2 removed: list is [r3 icon,
            // r1 icon]. The empty rows come back as [r3, r2, r1, r0], so r3 keeps its icon, r2
            // gets r1's icon and r1 becomes empty.
            for (var i = 0; i < list.Length; i++)
            {
                rows[i].SetCard(list[i]);
            }
            // Clear set this to 0; storing the actual content y makes the next AutoScroll start
            // from where the list really is.
            ScrollPositionY_prev = view.scrollContent.anchoredPosition3D.y;
        }
        

        private bool Add(CardBoxIconOption icon)
        {
            var alreadyAssigned = this.GetAssignedRow(icon);
            if (null != alreadyAssigned)
            {
                return false;
            }

            var rows = this.GetUnAssignedRows();
            if (rows.Length <= 0)
            {
                return false;
            }

            // Empty rows come back reversed, so First() is the last empty row in view.rows order.
            AllUnitBulkLayoffRow row = rows.First();
            row.SetCard(icon);
            
            // One empty row left before this add means all rows are now full, so the slot-max
            // panel is shown. Clear hides it again.
            if(rows.Length <= 1)
            {
                view.DisablePanel_SlotMax.SetActive(true);
            }
            // Receives the number of empty rows counted before this add.
            this.AutoScrollInit(rows.Length);

            return true;
        }

        /// <summary>
        /// With 10 rows: 90 * (10 - 4) + 20 = 560.
        /// </summary>
        private float getLimit()
        {
            // 表示アイテム数 - 4 * アイコンの長さ + ブランク（下の隙間分）
            var limit = ListIconSize * (view.getRowNum() - 4) + BottomBlankSize;
            return limit;
        }

        private void AutoScrollInit(int _rowsLength)
        {
            // 保持しているパーツの数から、最後に自動スクロールする位置を割り出す
            ScrollPositionY = ListIconSize * (view.getRowNum() - _rowsLength);

            // Stopping by name first means a new add restarts the animation from
            // ScrollPositionY_prev instead of running two scrolls at once.
            base.StopCoroutine("AutoScroll");
            base.StartCoroutine("AutoScroll");
        }

        private IEnumerator AutoScroll()
        {
            var scroll_y = ScrollPositionY_prev;
            var isScroll = true;
            var scroll_y_moving = 0f;

            // A target of AnmationFrame (5) or less snaps the content back to 0 and ends at once.
            if (ScrollPositionY > AnmationFrame)
            {
                // Step size that reaches the target in AnmationFrame frames. From 0 to 270 this is
                // 54 per frame. If prev is above the target, the first step already passes the >=
                // check and snaps to the target.
                scroll_y_moving = (ScrollPositionY - ScrollPositionY_prev) / AnmationFrame;
            }
            else
            {
                view.scrollContent.anchoredPosition3D = new Vector3(0f, 0f, 0f);
                ScrollPositionY_prev = view.scrollContent.anchoredPosition3D.y;
                yield break;
            }

            while (isScroll)
            {
                scroll_y += scroll_y_moving;
                if (scroll_y >= ScrollPositionY)
                {
                    scroll_y = ScrollPositionY;
                    isScroll = false;
                }
                else if (scroll_y > getLimit())
                {
                    scroll_y = getLimit();
                    isScroll = false;
                }
                view.scrollContent.anchoredPosition3D = new Vector3(0f, scroll_y, 0f);
                yield return null;
            }
            
            ScrollPositionY_prev = view.scrollContent.anchoredPosition3D.y;
            yield break;
        }


        private void UpdateButtonState()
        {
            // The remove and confirm buttons are usable only while at least one row holds an icon.
            var isEnable = this.GetAssignedRows().Length > 0;
            view.allRemoveButton.interactable = isEnable;
            view.confirmButton.interactable = isEnable;

            // Passes true when no empty rows remain.
            if (null != CheckAutoSelectButtonEvent)
            {
                var rows = this.GetUnAssignedRows();
                if(rows.Length <= 0)
                {
                    CheckAutoSelectButtonEvent(true);
                }
                else
                {
                    CheckAutoSelectButtonEvent(false);
                }
            }
        }
        
        /// <summary>
        /// Called with no argument, it disables the auto-select button.
        /// </summary>
        public void AutoSelectButtonState(bool _isEnable = false)
        {
            view.AutoSelectButton.interactable = _isEnable;
        }

        private AllUnitBulkLayoffRow GetAssignedRow(CardBoxIconOption icon)
        {
            // Compares the icon reference, so a given icon object occupies at most one row through
            // Add.
            return view.rows.Where(i => icon == i.icon).FirstOrDefault();
        }

        private AllUnitBulkLayoffRow[] GetAssignedRows()
        {
            // Reversed, so the last row in view.rows comes first. Remove and OnClickConfirmButton
            // rely on this order.
            return view.rows.
                Where(i => null != i.icon).
                Reverse().
                ToArray();
        }

        private AllUnitBulkLayoffRow[] GetUnAssignedRows()
        {
            return view.rows.
                Where(i => null == i.icon).
                Reverse().
                ToArray();
        }
        
        /// <summary>
        /// Closes every other row's popup before toggling this one, so at most one stays open.
        /// </summary>
        private void ShowPopup(AllUnitBulkLayoffRow row, long equipmentSeqId)
        {
            this.HidePopup(row);
            row.TogglePopup(equipmentSeqId);
        }

        private void HidePopup(AllUnitBulkLayoffRow ignore)
        {
            foreach (var row in view.rows)
            {
                if (row == ignore) continue;

                row.HidePopup();
            }
        }

        private void OnClickAutoSelectButton()
        {
            // 連打防止
            if (this.isButtonClick)
            {
                return;
            }
            // The flag is set before the empty-row check, so even a press that does nothing blocks
            // presses for half a second.
            this.setIsButtonClick();
            // 未セット箇所の検索
            var rows = this.GetUnAssignedRows();
            if(rows.Length <= 0)
            {
                return;
            }

            if (null != autoSelectEvent)
            {
                // Passes the number of free rows, so the listener knows how many cards it may add.
                autoSelectEvent(rows.Length);
            }
        }

        private void OnClickAllRemoveButton()
        {
            // 連打防止
            if (this.isButtonClick)
            {
                return;
            }
            this.setIsButtonClick();
            this.Clear();
        }

        private void OnClickConfirmButton()
        {
            // 連打防止
            if (this.isButtonClick)
            {
                return;
            }
            this.setIsButtonClick();
            // Cards are taken in reversed row order, with the last row first.
            Card[] cards = this.GetAssignedRows().Select(i => i.icon.card).ToArray();
            
            var args = new AllUnitBulkLayoffConfirmAction.Args(cards);
            this.dispatcher.AddPopupAction<AllUnitBulkLayoffConfirmAction>(args, null, this.OnRemovedConfirmAction, true);
        }

        private void OnRemovedConfirmAction(Brirezo.Core.ActionResult r)
        {
            var result = r as AllUnitBulkLayoffConfirmAction.Result;
            // On cancel or a non-matching result type, the rows are left as they were.
            if (null != result && false == result.isCancel)
            {
                if (null != result.cards && null != RemovedCardsEvent)
                {
                    RemovedCardsEvent(result.cards);
                }

                this.Clear();
            }
        }

        private void setIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        /// <summary>
        /// Sets the flag, waits half a second of scaled time, then clears it.
        /// </summary>
        private IEnumerator ButtonClickTimer()
        {
            this.isButtonClick = true;
            yield return new WaitForSeconds(0.5f);
            this.isButtonClick = false;
        }
    }
}
