using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Or;
using Or.Serialization;
using Or.UI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;

using Brirezo.Components.UI;
using DI = Or.DI;


namespace Brirezo.Components
{
	/// <summary>
	/// Runs the treasure-box determine flow. setUP wires the buttons. setItems builds the icon list
	/// from a treasure collection. A determine click runs the determine RPC on the first treasure,
	/// plays a rarity-dependent effect, and when the effect ends refetches all treasures with
	/// setItems before opening the result popup.
	/// </summary>
	public class DungeonDetermine : MonoBehaviour
	{
		[SerializeField] GameObject			ItemIcon;
		[SerializeField] GameObject			DetermineEffectLWF;
		[SerializeField] UnityEngine.UI.Button				DetermineButton;

		[SerializeField] Transform			ItemIconMainRoot;
		[SerializeField] Transform			ItemIconListRoot;
		[SerializeField] Transform			DetermineEffectRoot;

		[SerializeField] GameObject			resultPopupRoot;
		[SerializeField] GameObject			BG_black;
		[SerializeField] UnityEngine.UI.Button				CloseButton;
		[SerializeField] UnityEngine.UI.Button				CloseButton_2;

		[SerializeField] UIEquipmentDetail	Equipment_Detail_panel;
		[SerializeField] ExpanderDetail	    Expander_Detail_panel;
		[SerializeField] RuneDetail			Rune_Detail_panel;

		[SerializeField] UnityEngine.UI.Text				treasureCount;

		/// <summary>
		/// Holds one icon per entry of treasureItems, in the same order. Index 0 is parented under
		/// ItemIconMainRoot and the rest under ItemIconListRoot.
		/// </summary>
		List<GameObject> treasureItemIcons; 
		List<JsonDictionary> treasureItems;

		/// <summary>
		/// Set true when a determine starts and cleared only at the end of resultPopupInit. While
		/// it is true, further determine clicks and popup closes are ignored.
		/// </summary>
		bool isChecking;
		bool isSetUP = false;

		bool isCloseOK = false;
		/// <summary>
		/// Holds the determine RPC result. PlayEffect reads its rarity and resultPopupInit reads
		/// its item payloads.
		/// </summary>
		JsonDictionary m_DetermineItemResult;

		/// <summary>
		/// Raised instead of determining when any of the user's item boxes is over its limit.
		/// </summary>
		private System.Action enterItemOverEvent;
		public event System.Action EnterItemOverEvent
		{
			add { enterItemOverEvent += value; }
			remove { enterItemOverEvent -= value; }
		}

		/// <summary>
		/// Adds the button listeners only on the first call. setItems and OnClickDetermineButton
		/// return early until this has run.
		/// </summary>
		public void setUP()
		{
			if( isSetUP == false )
			{
				CloseButton.onClick.AddListener( OnClickPopupCloseButton );
				CloseButton_2.onClick.AddListener( OnClickPopupCloseButton );
				DetermineButton.onClick.AddListener( OnClickDetermineButton );

				isChecking = false;
				isSetUP = true;
			}
		}

		/// <summary>
		/// Destroys the icons from the previous call and rebuilds both lists from _items. It
		/// refreshes the count label and re-enables the determine button only when at least one
		/// treasure exists.
		/// </summary>
		public void setItems( JsonCollection _items)
		{
			if( isSetUP == false )
			{
				return;
			}
			if( treasureItemIcons != null )
			{
				foreach( var icon in treasureItemIcons )
				{
					Destroy( icon );
				}
			}
			treasureItemIcons = null;
			treasureItemIcons = new List<GameObject>();
			treasureItems = null;
			treasureItems = new List<JsonDictionary>();

			// The ContainsKey checks have empty bodies, so every element of _items is added in its
			// original order.
			foreach (JsonDictionary item in _items)
			{
				if( item.ContainsKey("treasure_seq_id") == true )
				{
				}
				if( item.ContainsKey("treasure_name") == true )
				{
				}
				if( item.ContainsKey("rarity") == true )
				{
				}
				treasureItems.Add( item );
			}

			var engine = DI.Container.Get<Brirezo.Core.Engine>();
			UserStatus status = engine.user.status;
			// The count shows red when the box is over its limit and white otherwise, e.g. 12 of
			// 10 renders as a red "12" followed by "/10".
			if( status.is_over_treasure_box == true )
			{
				treasureCount.text = "<color=#DD0000>"+ status.treasure_count.ToString() + "</color>/" + status.max_treasure_count.ToString();
			}
			else
			{
				treasureCount.text = "<color=white>"+ status.treasure_count.ToString() + "</color>/" + status.max_treasure_count.ToString();
			}

			// With no treasures the button stays disabled and no icons are created.
			if( treasureItems.Count <= 0 )
			{
				DetermineButton.interactable = false;
				return;
			}

			// For three treasures, the first goes under the main root and the other two under the
			// list root.
			uint index = 0;
			foreach( var item in treasureItems )
			{
				GameObject obj = Instantiate(ItemIcon);
				if( index == 0 )
				{
					obj.transform.SetParent(ItemIconMainRoot);
				}
				else
				{
					obj.transform.SetParent(ItemIconListRoot);
				}

				// Items without image_id still get an icon object, but nothing is loaded into it.
				if( item.ContainsKey("image_id") == true )
				{
					var tmpImageLoader = obj.GetComponent<ImageLazyLoader>();
					tmpImageLoader.Load( ImageHelper.GetTreasureIconPath((int)item["image_id"]), -1f, false);                 
				}

				treasureItemIcons.Add( obj );
				index++;
			}
			DetermineButton.interactable = true;
		}

		public void OnClickDetermineButton()
		{
			if( isSetUP == false )
			{
				return;
			}
			if( treasureItems.Count <= 0 )
			{
				return;
			}
			if( isChecking == true )
			{
				return;
			}

			var engine = DI.Container.Get<Brirezo.Core.Engine>();
			UserStatus status = engine.user.status;
			// If any of the seven box-over flags is set, listeners are notified and no RPC is
			// sent.
			if( status.isOverItemBox == true || status.isOverRuneBox == true ||
				status.isOverExpanderBox == true || status.isOverAccessoryBox == true ||
				status.isOverArmorBox == true || status.isOverWeaponBox == true ||
				status.isOverCostumeBox == true )
			{
                	OnEnterItemOver();
				return;
			}

			// The popup is closed before isChecking is set, because OnClickPopupCloseButton
			// returns early while a check is running.
			OnClickPopupCloseButton();

			isChecking = true;
			DetermineButton.interactable = false;
			BG_black.SetActive( true );
			TreasureBoxDetermineInit();
		}

		/// <summary>
		/// Hides the result popup, the three detail panels and the dim background. It does nothing
		/// while a determine is in progress.
		/// </summary>
		public void OnClickPopupCloseButton()
		{
			if( isChecking == true )
			{
				return;
			}

			resultPopupRoot.SetActive( false );

			Expander_Detail_panel.gameObject.SetActive(false);
			Rune_Detail_panel.gameObject.SetActive(false);
			Equipment_Detail_panel.gameObject.SetActive(false);

			BG_black.SetActive( false );
		}

		/// <summary>
		/// Stopping by name before starting keeps at most one run of the coroutine active.
		/// </summary>
		void TreasureBoxDetermineInit()
		{
			StopCoroutine("TreasureBoxDetermine");
			StartCoroutine("TreasureBoxDetermine");
		}

		/// <summary>
		/// Always determines treasureItems[0], which is the treasure whose icon sits under the main
		/// root.
		/// </summary>
		IEnumerator TreasureBoxDetermine()
		{
			m_DetermineItemResult = null;

			var engine = DI.Container.Get<Brirezo.Core.Engine>();

			RpcService.Response DetermineResponse = engine.rpc.ObtainResponse();
			// Suspends until the RPC completes, then takes its result as a dictionary.
			yield return engine.rpc.CallWait(TreasureBox.Determine((int)treasureItems[0]["treasure_seq_id"]), DetermineResponse);
			m_DetermineItemResult = (JsonDictionary)DetermineResponse.result;

			TreasureBoxDetermineFinalize();
			yield break;
		}

		void TreasureBoxDetermineFinalize()
		{
			StopCoroutine("TreasureBoxDetermine");

			PlayEffect();
		}

		/// <summary>
		/// Spawns the determine effect under DetermineEffectRoot. Its FinalizeEvent calls
		/// OnPlayEffectEnd, which continues the flow.
		/// </summary>
		void PlayEffect()
		{
			GameObject obj = Instantiate(DetermineEffectLWF);
			obj.transform.SetParent(DetermineEffectRoot);
			RectTransform tmpTransform = obj.GetComponentInChildren<RectTransform>();
			tmpTransform.anchoredPosition3D = new Vector3( -35f, 35f, 0f );

			LWFPX wnd = obj.GetComponent<LWFPX>();
			wnd.Init();
			wnd.FinalizeEvent += OnPlayEffectEnd;

			int[] seIDs = null;
			SystemSoundType.CodesDungeon[] voiceIDs = null;
			// The rarity is 1-based and the clip index is 0-based, so rarity 3 selects clip 2.
			wnd.ChangeMC( (int)m_DetermineItemResult["rarity"] - 1 );
			// Rarity 2 or below and rarity above 2 differ only in the second sound-effect ID. The
			// voice list is the same in both cases.
			if( (int)m_DetermineItemResult["rarity"] <= 2 )
			{
				seIDs = new List<int>{ (int)1, (int)20 }.ToArray();
				voiceIDs = new List<SystemSoundType.CodesDungeon>{ SystemSoundType.CodesDungeon.DUNGEON_30800014, SystemSoundType.CodesDungeon.DUNGEON_30321100 }.ToArray();
			}
			else
			{
				seIDs = new List<int>{ (int)1, (int)38 }.ToArray();
				voiceIDs = new List<SystemSoundType.CodesDungeon>{ SystemSoundType.CodesDungeon.DUNGEON_30800014, SystemSoundType.CodesDungeon.DUNGEON_30321100 }.ToArray();
			}
			wnd.setSoundsDungeon(seIDs,voiceIDs);
			wnd.PlayEndAction_Init( string.Empty );
		}

		/// <summary>
		/// Runs when the effect finishes and starts the treasure list refresh.
		/// </summary>
		void OnPlayEffectEnd(string _name)
		{
			TreasureBoxGetAllInit();
		}

		void TreasureBoxGetAllInit()
		{
			StopCoroutine("TreasureBoxGetAll");
			StartCoroutine("TreasureBoxGetAll");
		}

		/// <summary>
		/// Refetches the full treasure list after a determine, so the icons and count reflect what
		/// the server returns.
		/// </summary>
		IEnumerator TreasureBoxGetAll()
		{
			var engine = DI.Container.Get<Brirezo.Core.Engine>();

			RpcService.Response GetAllResponse = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(TreasureBox.GetAll(), GetAllResponse);
			JsonCollection TreasureBoxGetAll = (JsonCollection)GetAllResponse.result;

			// Rebuilds the icons and sets the button's interactable state again. An empty list
			// leaves the button disabled.
			setItems( TreasureBoxGetAll );

			resultPopupInit();
			yield break;
		}

		/// <summary>
		/// Opens the popup and shows only the panels whose keys (equipment, expander, rune) are
		/// present in the result. The other key checks have empty bodies. isChecking is cleared
		/// last, so the close buttons respond only after the panels are filled.
		/// </summary>
		void resultPopupInit()
		{
			resultPopupRoot.SetActive( true );

			if( m_DetermineItemResult.ContainsKey("rarity") == true )
			{
			}
			if( m_DetermineItemResult.ContainsKey("equipment") == true )
			{
				Equipment_Detail_panel.gameObject.SetActive(true);
				Equipment_Detail_panel.SetItem((JsonDictionary)m_DetermineItemResult["equipment"]);
			}
			if( m_DetermineItemResult.ContainsKey("expander") == true )
			{
				Expander_Detail_panel.gameObject.SetActive(true);
				Expander_Detail_panel.SetItem((JsonDictionary)m_DetermineItemResult["expander"]);
			}
			if( m_DetermineItemResult.ContainsKey("rune") == true )
			{
				Rune_Detail_panel.gameObject.SetActive(true);
				Rune_Detail_panel.SetItem((JsonDictionary)m_DetermineItemResult["rune"]);
			}
			if( m_DetermineItemResult.ContainsKey("item") == true )
			{
			}
			if( m_DetermineItemResult.ContainsKey("recipe") == true )
			{
			}
			if( m_DetermineItemResult.ContainsKey("quantity") == true )
			{
			}
			isChecking = false;
		}

		/// <summary>
		/// Invokes the subscribers only when at least one is attached.
		/// </summary>
		void OnEnterItemOver()
		{
			if( this.enterItemOverEvent != null )
			{
				this.enterItemOverEvent();
			}
		}
	}

    /// <summary>
    /// Fills an expander panel from a dictionary. A null dictionary hides the layout.
    /// </summary>
    public class ExpanderDetail : MonoBehaviour
    {
        public GameObject layout;
        public Brirezo.Helpers.ImageLazyLoader icon;
        public UnityEngine.UI.Text Name;
        public UnityEngine.UI.Text Cost;
        public GameObject CostCaption;
        public GameObject NewIcon;

        public void SetItem(JsonDictionary _dic)
        {
            if (_dic == null)
            {
                this.layout.SetActive(false);
                return;
            }
            this.layout.SetActive(true);
            // Reads icon_id without a key check, so a non-null dictionary must contain it.
            this.icon.Load(ImageHelper.GetExpanderIconPath((int)_dic["icon_id"]), -1f, false);
            if (_dic.ContainsKey("expander_name"))
                this.Name.text = (string)_dic["expander_name"];
            // The cost caption is shown only when max_cost is present, and the value is cast to
            // string.
            if (_dic.ContainsKey("max_cost"))
            {
                this.CostCaption.SetActive(true);
                this.Cost.text = (string)_dic["max_cost"];
            }
            else
                this.CostCaption.SetActive(false);

            // The new marker is always hidden here.
            this.NewIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the rune layout and passes non-null data on to the rune detail panel.
    /// </summary>
    public class RuneDetail : MonoBehaviour
    {
        public GameObject layout;
        public GameObject NewIcon;

        public Brirezo.Views.Item.RuneDetailPanel rune_detail;

        public void SetItem(JsonDictionary _dic)
        {
            if (_dic == null)
            {
                this.layout.SetActive(false);
            }
            else
            {
				this.layout.SetActive(true);

				rune_detail.SetItem(_dic);
				this.NewIcon.SetActive(false);
            }
        }
    }
}
