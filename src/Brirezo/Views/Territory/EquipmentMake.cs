/*
 * Filters product entries by part and job and feeds the result to an equipment box list. It then
 * selects the list's first entry and shows it in the item detail panel. Both filter overloads
 * store the part and job they settle on and set the filter button's icons to match, so Refresh can
 * reapply the last filter. Updating the detail panel raises the completion delegate if one is set.
 * The arrow animation is shown only when more than 15 entries pass the filter.
 */
using UnityEngine;
using Or.UI;
using Or.Serialization;
using Brirezo.Models;

namespace Brirezo.Views.Territory
{
	public class EquipmentMake : MonoBehaviour
	{
		public int part { get; private set; }
		public int jobId { get; private set; }

		public EquipBoxList equipBoxList;
		public Transform equipBoxListContent;
		public LWFPlayer arrow;

		public ItemDetail itemDetail;

		public delegate void OnEquipMakeCompleteDelegate();
		public OnEquipMakeCompleteDelegate onEquipMakeCompleteDelegate;

		public void Initilize(JsonCollection productItemsInfo, JsonCollection itemsInfo, UserResource userResource)
		{

			// Starts with part 0 and job 101; these become the stored part and jobId that later
			// Refresh calls reuse.
			var filterdProductItems = OnFilter(0, 101, productItemsInfo);
			equipBoxList.Initialize(filterdProductItems);
			// The first filtered entry is both the highlighted box and the entry shown in the
			// detail panel below.
			equipBoxList.Select((int)filterdProductItems[0]["product_id"]);
			// The arrow animation is loaded and started here; CheckShowArrow only toggles its
			// GameObject afterwards.
			this.arrow.Load("lwf/sp_arrow_quest_main.lwfdata/sp_arrow_quest_main");
			this.arrow.AttachMovie("arrow_quest_main", null);
			this.arrow.currentMovie.GotoAndPlay(1);
			CheckShowArrow(filterdProductItems);

			SetEquipmentMakeItemDetail((JsonDictionary)filterdProductItems [0], itemsInfo, userResource);
		}

		/// <summary>
		/// Reapplies the stored part and job filter and reselects the given entry by its
		/// product_id; the detail panel and the completion delegate are not touched.
		/// </summary>
		public void Refresh(JsonDictionary selectProductItemInfo, JsonCollection productItemsInfo)
		{
			var filterdProductItems = OnFilter(this.part, this.jobId, productItemsInfo);

			equipBoxList.Refresh(filterdProductItems);
			equipBoxList.Select((int)selectProductItemInfo["product_id"]);
			CheckShowArrow(filterdProductItems);
		}

		/// <summary>
		/// When no entry matches, the detail panel is hidden and no entry is selected.
		/// </summary>
		public void SetEquipmentMake(int part, int jobId, JsonCollection productItemsInfo, JsonCollection itemsInfo, UserResource userResource)
		{
			var filterdProductItems = OnFilter(part, jobId, productItemsInfo);

			equipBoxList.Refresh(filterdProductItems);
			if (filterdProductItems.Count != 0) {
				this.itemDetail.gameObject.SetActive(true);
				equipBoxList.Select((int)filterdProductItems [0] ["product_id"]);
				CheckShowArrow(filterdProductItems);
				SetEquipmentMakeItemDetail((JsonDictionary)filterdProductItems [0], itemsInfo, userResource);
			} else {
				this.itemDetail.gameObject.SetActive(false);
			}
		}

		private void CheckShowArrow(JsonCollection collection)
		{
			// 16 or more entries turn the arrow on; 15 or fewer, including none, turn it off.
			if (collection.Count > 15) {
				arrow.gameObject.SetActive (true);
			} else {
				arrow.gameObject.SetActive (false);
			}
		}

		public void SetEquipmentMakeItemDetail(JsonDictionary selectItemsInfo, JsonCollection itemsInfo, UserResource userResource)
		{
			itemDetail.SetItemDetail (selectItemsInfo, itemsInfo, userResource);

			if(onEquipMakeCompleteDelegate != null)
				onEquipMakeCompleteDelegate();
		}


		/// <summary>
		/// Keeps entries whose equipment_type equals the argument or is 10900. Part and jobId come
		/// from the last entry with the exact type, so 10900 entries never set them, and they keep
		/// their old values if none match.
		/// </summary>
		private JsonCollection OnFilter(int equipmentType, JsonCollection productItemsInfo)
		{
			var outCollection = new JsonCollection(null);
			for (int i = 0; i < productItemsInfo.Count; i++) {
				// 装備タイプ一致のみ or アイテム交換所
				if (equipmentType == (int)productItemsInfo [i] ["equipment_type"] ||
					(int)productItemsInfo [i] ["equipment_type"] == 10900) {	// アイテム交換所
					outCollection.Add (productItemsInfo [i]);
					if (equipmentType == (int)productItemsInfo [i] ["equipment_type"]) {
						this.part = (int)productItemsInfo [i] ["part"];
						this.jobId = (int)productItemsInfo [i] ["job_id"];
					}
				}
			}
			var filterButton = this.equipBoxList.filterButtonUI as EquipFilterButton;
			filterButton.icons.Initialize (this.part, this.jobId);

			return outCollection;
		}

		/// <summary>
		/// With jobId 0, every entry of the part passes; otherwise an entry of the part passes when
		/// its job_id equals jobId or is 0. For example, part 2 with jobId 5 keeps job_id 5 and 0
		/// and drops job_id 7.
		/// </summary>
		private JsonCollection OnFilter(int part, int jobId, JsonCollection productItemsInfo)
		{
			var outCollection = new JsonCollection(null);
			for (int i = 0; i < productItemsInfo.Count; i++) {
				if (jobId == 0 && part == (int)productItemsInfo [i] ["part"]) {
					outCollection.Add (productItemsInfo [i]);
				} else if (part == (int)productItemsInfo [i] ["part"]) {
					if (jobId == (int)productItemsInfo [i] ["job_id"] || (int)productItemsInfo [i] ["job_id"] == 0) {
						outCollection.Add (productItemsInfo [i]);
					}
				}
			}

			// Stored even when nothing matches, so a later Refresh reapplies this same filter.
			this.part = part;
			this.jobId = jobId;
			var filterButton = this.equipBoxList.filterButtonUI as EquipFilterButton;
			filterButton.icons.Initialize (this.part, this.jobId);
			// Resizes the label icon to its sprite's own size after Initialize has set it.
			filterButton.icons.labelIcon.SetNativeSize ();

			return outCollection;
		}
	}
}
