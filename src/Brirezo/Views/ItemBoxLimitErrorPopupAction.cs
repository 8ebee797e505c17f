/*
 * Fills a popup that reports a full storage box, showing only the first full category it finds and
 * closing itself when none is full. On view load the user status is read once, and categories are
 * checked in a fixed priority: runes, then expanders, then the four equipment kinds as one group,
 * then items. Single categories share the items balloon, labelled through setItemText, while the
 * equipment group shows all four counts in the equipments balloon. All three buttons only remove
 * the popup.
 */
using UniRx;
using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Or.DI;
using Brirezo.Models;

namespace Brirezo.Views
{
	/// <summary>
	/// BOXの空きが足りないエラーポップアップのアクション.
	/// </summary>
	public class ItemBoxLimitErrorPopupAction : Action<ItemBoxLimitErrorPopupView>
	{	
		#region Action implements

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			SelectErrorOgj();
			yield break;
		}
		
		#endregion // Action implements

		#region Private Methods
		
		/// <summary>
		/// エラーのあるオブジェクトのみを表示する.
		/// </summary>
		void SelectErrorOgj()
		{
			UserStatus userStatus = engine.user.status;
			// Both balloons start hidden so that only the branch taken below turns one back on.
			view.equipments.SetActive(false);
			view.items.SetActive(false);

			if (userStatus.isOverRuneBox)
			{
				setItemText("強化石");
				// Counts use Unity rich text, so a count of 105 against a maximum of 100 renders
				// as <color=red>105</color>/100, colouring only the current count.
				view.itemCount.text = "<color=red>" + userStatus.runeCount + "</color>" + "/" + userStatus.maxRuneCount;
				view.items.SetActive(true);
				return;
			}

			if (userStatus.isOverExpanderBox)
			{
				setItemText("輝章");
				view.itemCount.text = "<color=red>" + userStatus.expanderCount + "</color>" + "/" + userStatus.maxExpanderCount;
				view.items.SetActive(true);
				return;
			}

			// Any full equipment kind shows every equipment count; only the full kinds get the red
			// colour tag.
			if (userStatus.isOverAccessoryBox || userStatus.isOverWeaponBox || userStatus.isOverArmorBox || userStatus.isOverCostumeBox)
			{
				if (userStatus.isOverWeaponBox)
				{
					view.weaponCount.text = "<color=red>" + userStatus.weaponCount + "</color>" + "/" + userStatus.maxWeaponCount;
				}
				else
				{
					view.weaponCount.text = userStatus.weaponCount + "/" + userStatus.maxWeaponCount;
				}

				if (userStatus.isOverArmorBox)
				{
					view.armorCount.text = "<color=red>" + userStatus.armorCount + "</color>" + "/" + userStatus.maxArmorCount;
				}
				else
				{
					view.armorCount.text = userStatus.armorCount + "/" + userStatus.maxArmorCount;
				}

				if (userStatus.isOverAccessoryBox)
				{
					view.accessorieCount.text = "<color=red>" + userStatus.accessoryCount + "</color>" + "/" + userStatus.maxAccessoryCount;
				}
				else
				{
					view.accessorieCount.text = userStatus.accessoryCount + "/" + userStatus.maxAccessoryCount;
				}

				if (userStatus.isOverCostumeBox)
				{
					view.costumeCount.text = "<color=red>" + userStatus.costumeCount + "</color>"  + "/" + userStatus.maxCostumeCount;
				}
				else
				{
					view.costumeCount.text = userStatus.costumeCount + "/" + userStatus.maxCostumeCount;
				}

				view.equipments.SetActive(true);
				return;
			}

			if (userStatus.isOverItemBox)
			{
				setItemText("アイテム");
				view.itemCount.text = "<color=red>" + userStatus.itemCount + "</color>" + "/" + userStatus.maxItemCount;
				view.items.SetActive(true);
				return;
			}

			// Reached only when no checked category is over its limit, so the popup closes instead
			// of showing empty balloons.
			RemoveSelf();
		}

		/// <summary>
		/// Writes the same type label into the title, sell hint and quantity texts; callers still
		/// set itemCount and activate the items balloon themselves.
		/// </summary>
		void setItemText(string _type_text)
		{
			string _title_text = string.Empty;
			string _celltext = string.Empty;

			_title_text = _type_text + "の所持数がいっぱいだよ！";
			_celltext = _type_text + "を売却してね！";
			view.extra_item_title.text = _title_text;
			view.extra_item_celltext.text = _celltext;
			view.extra_item_quantitytext.text = _type_text;
		}
		
		void OnViewAdd()
		{
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => {
				RemoveSelf();
			});

			view.header.backButton.OnClickAsObservable().Subscribe(_ => {
				RemoveSelf();
			});

			view.button.OnClickAsObservable().Subscribe(_ => {
				RemoveSelf();
			});
		}
		
		#endregion // Private Methods
	}
}
