/*
 * Shows one rune's details and provides the sort orders for rune lists. RuneDetailPanel takes a
 * rune as a JSON dictionary in SetItem and fills the icon, name, price and cost range.
 * SetProperties then turns each entry of the rune's params into an instantiated row, keeping every
 * row so the next call can destroy it. RuneSorts exposes Comparison delegates by key, and each one
 * falls back through other comparers to the newest-first order.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Helpers;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Brirezo.Views.Item
{
	using JsonDictionary = Or.Serialization.JsonDictionary;

	public class RuneDetailPanel : DetailPanel
	{
		public GameObject layout;
		public ImageLazyLoader icon;
		public Text name;
		public NumericText price;
		public Button sellButton;
		public GameObject RuneProperty;
		public GameObject RuneProperty2;
		public GameObject RuneAbility;
		public Text costText;
		public GameObject properties;
		public GameObject abilityArea;
		public GameObject abilities;
		/// <summary>
		/// Holds every row SetProperties creates, both property and ability rows, so all of them
		/// can be destroyed together when another rune is shown.
		/// </summary>
		private List<GameObject>  _properties = new List<GameObject>();


		public event Action SellEvent;

		void Awake()
		{
			layout.SetActive(false);
			sellButton.onClick.AddListener(OnClickSell);
		}

		/// <summary>
		/// SellEvent carries no rune, so listeners must track which rune was last passed to
		/// SetItem.
		/// </summary>
		private void OnClickSell()
		{
			if (SellEvent != null)
				SellEvent();
		}

		public override void SetItem(JsonDictionary rune)
		{
			// A null rune only hides the layout; the previous rune's rows stay under it until the
			// next non-null rune arrives.
			if (rune == null)
			{
				layout.SetActive(false);
				return;
			}

			layout.SetActive(true);
			icon.Load(ImageHelper.GetRuneIconPath((int)rune["icon_id"]), -1f, false);
			name.text = (string)rune["rune_name"];

			// When sale_price is absent, the price keeps the number set for the previous rune.
			if (rune.ContainsKey("sale_price"))
			{
				price.number = (int)rune["sale_price"];
			}


			costText.text = (string)rune["min_cost"] + " 〜 " + (string)rune["max_cost"];
			SetProperties((Or.Serialization.JsonCollection)rune["params"]);

		}

		private void SetProperties(Or.Serialization.JsonCollection runeParams)
		{
			abilityArea.SetActive(false);
			// The rows of the previous rune go first, so null or empty params leave none.
			_properties.ForEach(Destroy);
			_properties.Clear();
			if (runeParams == null || runeParams.Count == 0)
				return;

			foreach (JsonDictionary param in runeParams)
			{
				GameObject  obj  = null;
				var runeProperty = default(ExpanderProperty);
				var runeAbility = default(EquipmentAbility);
				// The row type is chosen by the first character of param_type: '1' codes become
				// property rows, '2' to '6' become ability rows, and any other leading character
				// adds nothing.
				switch (param["param_type"].ToString()[0])
				{
					case '1':
						// Codes below 1008 use the RuneProperty prefab and codes from 1008 to 1999
						// use RuneProperty2, so "1005" and "1010" take different prefabs; a '1'
						// code of 2000 or more, such as "10000", makes no row.
						if (Int32.Parse((string)param["param_type"])<1008)
						{
							obj = Instantiate(RuneProperty) as GameObject;
							obj.transform.SetParent(properties.transform, false);
							runeProperty          = obj.GetComponent<ExpanderProperty>();
							runeProperty.caption  = (string)param["param_type_name"];
							runeProperty.value    = "+" + param["value"].ToString();

							_properties.Add(obj);
						}
						else if (Int32.Parse((string)param["param_type"])<2000)
						{
							obj = Instantiate(RuneProperty2) as GameObject;
							obj.transform.SetParent(properties.transform, false);
							runeProperty          = obj.GetComponent<ExpanderProperty>();
							runeProperty.caption  = (string)param["param_type_name"];
							runeProperty.value    = "+" + param["value"].ToString();

							_properties.Add(obj);
						}
						
						break;
					case '2':
						// Here value is a count: a value of 3 adds three identical ability rows
						// built from the same param, while 0 or less adds none and leaves the
						// ability area hidden.
						for(int i=0;i<(int)param["value"];i++)
						{
							obj = Instantiate(RuneAbility) as GameObject;
							obj.transform.SetParent(abilities.transform, false);
							runeAbility = obj.GetComponent<EquipmentAbility>();
							runeAbility.SetItem(param, "text");

							_properties.Add(obj);
							abilityArea.SetActive(true);
						}
						break;
					case '3':
					case '4':
					case '5':
					case '6':
						obj = Instantiate(RuneAbility) as GameObject;
						obj.transform.SetParent(abilities.transform, false);
						runeAbility = obj.GetComponent<EquipmentAbility>();
						runeAbility.SetItem(param, "text");

						_properties.Add(obj);
						abilityArea.SetActive(true);
						break;
				}


			}
		}
	}


	public class RuneSorts
	{
		private static Dictionary<string, Comparison<JsonDictionary>> _compareFunctions = null;
		/// <summary>
		/// Built on the first read and reused afterwards; indexing it with an unknown key throws
		/// KeyNotFoundException.
		/// </summary>
		public  static Dictionary<string, Comparison<JsonDictionary>> compareFunctions
		{
			get
			{
				if (_compareFunctions == null)
				{
					_compareFunctions = new Dictionary<string, Comparison<JsonDictionary>>
					{
						{"new"      , CompareWithNew},
						{"type_asc" , CompareWithTypeAsc},
						{"type_desc", CompareWithTypeDesc},
						{"cost_asc" , CompareWithCostAsc},
						{"cost_desc", CompareWithCostDesc},
					};
				}
				return _compareFunctions;
			}
		}

		/// <summary>
		/// Larger "new" values come first, then larger rune_seq_id; for example, new 1 against new
		/// 0 gives 0 - 1 = -1, so a sorts ahead.
		/// </summary>
		public static int CompareWithNew(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)b["new"] - (int)a["new"];
			if (comp != 0)
				return comp;

			return (int)b["rune_seq_id"] - (int)a["rune_seq_id"];
		}

		public static int CompareWithTypeAsc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)a["sort_tags"][0] - (int)b["sort_tags"][0];
			if (comp != 0)
				return comp;

			return CompareWithNew(a, b);
		}

		public static int CompareWithTypeDesc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)b["sort_tags"][0] - (int)a["sort_tags"][0];
			if (comp != 0)
				return comp;

			return CompareWithNew(a, b);
		}

		/// <summary>
		/// Orders by min_cost ascending, then by max_cost ascending through CompareWithMaxCostAsc,
		/// then newest first.
		/// </summary>
		public static int CompareWithCostAsc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)a["min_cost"] - (int)b["min_cost"];
			UnityEngine.Debug.Log("CompareWithCostAsc");
			UnityEngine.Debug.Log(b["min_cost"]);
			UnityEngine.Debug.Log(a["min_cost"]);
			if (comp != 0)
				return comp;

			return CompareWithMaxCostAsc(a, b);
		}

		/// <summary>
		/// Orders by max_cost, largest first; ties go to CompareWithMinCostAsc and then to the
		/// newest-first order.
		/// </summary>
		public static int CompareWithCostDesc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)b["max_cost"] - (int)a["max_cost"];
			UnityEngine.Debug.Log("CompareWithCostDesc");
			UnityEngine.Debug.Log(b["max_cost"]);
			UnityEngine.Debug.Log(a["max_cost"]);
			if (comp != 0)
				return comp;

			return CompareWithMinCostAsc(a, b);
		}

		public static int CompareWithMinCostAsc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)b["min_cost"] - (int)a["min_cost"];
			UnityEngine.Debug.Log("CompareWithMinCostAsc");
			UnityEngine.Debug.Log(b["min_cost"]);
			UnityEngine.Debug.Log(a["min_cost"]);
			if (comp != 0)
				return comp;

			return CompareWithNew(a, b);
		}

		public static int CompareWithMaxCostAsc(JsonDictionary a, JsonDictionary b)
		{
			int comp = (int)a["max_cost"] - (int)b["max_cost"];
			UnityEngine.Debug.Log("CompareWithMaxCostAsc");
			UnityEngine.Debug.Log(b["max_cost"]);
			UnityEngine.Debug.Log(a["max_cost"]);
			if (comp != 0)
				return comp;

			return CompareWithNew(a, b);
		}
	}
}
