/*
 * Confirmation popup for detaching selected expanders from one equipment item. It shows the
 * equipment before and a computed preview after, plus slot icons for both states. CalcEquipment
 * subtracts each removed expander's stats, and SubtractionSpecials lowers or drops matching
 * special bonuses. Confirm sends a DetachExpanders RPC with the equipment and expander seq ids;
 * when it answers, the animation popup opens, and this popup closes with Result(true) only after
 * that popup finishes. Close and return both give Result(false).
 */
namespace Brirezo.Views
{
    using Brirezo.Commands;
    using Brirezo.Core;
    using Brirezo.Models;
    using Brirezo.Services;
    using Brirezo.Types;
    using Or.DI;
    using Or.Serialization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniLinq;
    using UniRx;

	public class ExpanderDetachConfirmAction :
		Brirezo.Core.Action<ExpanderDetachConfirmView>
	{
		public class Result : ActionResult
		{
			public bool success;

			public Result(bool success)
			{
				this.success = success;
			}
		}

		public class Args : ActionArgs
		{
			public readonly JsonDictionary selectEquipment;
			/// <summary>
			/// Expanders to remove; each is read for the stat keys, "specials", "expander_seq_id",
			/// "icon_id" and "is_extended".
			/// </summary>
			public readonly List<JsonDictionary> selectExpanders;

			public Args(JsonDictionary selectEquipment, List<JsonDictionary> selectExpanders)
			{
				this.selectEquipment = selectEquipment;
				this.selectExpanders = selectExpanders;
			}
		}

		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			Initialized();

			yield break;
		}

		private void Initialized()
		{
			view.beforEquipment.SetItem(m_args.selectEquipment);

			view.afterEquipment.SetItem(CalcEquipment());

			SetExpanderIcons();

			Or.DI.Container.Get<TutorialService>().OnCheckPoint();
		}

		private JsonDictionary CalcEquipment()
		{
			// A shallow copy of selectEquipment, so the "after" stats leave the caller's data as is.
			var result = new JsonDictionary(m_args.selectEquipment);

			// Stats found on both the equipment and each expander; values are parsed from strings,
			// so a non-numeric value throws FormatException. E.g. attack "120" with one expander
			// of "15" previews 105.
			var shareKeys = new string[]{ "attack", "defence", "mattack", "mdefence", "accuracy",
				"evasion", "critical" };

			foreach (var expander in m_args.selectExpanders)
			{
				foreach (var key in shareKeys)
				{
					result[key] = new JsonObject(int.Parse((string) result[key]) - int.Parse((string) expander[key]));
				}
			}

			result["specials"] = SubtractionSpecials();

			return result;
		}

		private JsonObject SubtractionSpecials()
		{
			// Removing as many expanders as there are used slots leaves no specials, e.g.
			// used_slot_count 2 with two selected.
			if (m_args.selectExpanders.Count == (int) m_args.selectEquipment["used_slot_count"])
			{
				return new JsonObject(new List<JsonDictionary>());
			}

			// Mutable list of the equipment's specials; an entry matching a removed special by
			// param_type_name is taken out and may be put back reduced.
			var before = new List<JsonDictionary>(m_args.selectEquipment["specials"].collection.Select(a => (JsonDictionary) a).ToList());
			var copySpecial = new List<JsonDictionary>(before);

			foreach (var selectExpander in m_args.selectExpanders)
			{
				var expanderSpecial = new List<JsonDictionary>(selectExpander["specials"].collection.Select(a => (JsonDictionary) a).ToList());

				foreach (var special in expanderSpecial)
				{
					// Matches are looked up in a copy taken for each special so the list being
					// changed is not the one being enumerated.
					copySpecial = new List<JsonDictionary>(before);
					foreach (var before_param in copySpecial)
					{
						if (before_param["param_type_name"].ToString() == special["param_type_name"].ToString())
						{
							before.Remove(before_param);

							// Remaining bonus is the equipment's value minus the expander's, e.g.
							// 10 - 4 = 6.
							int calc = int.Parse((string) before_param["value"]) - int.Parse((string) special["value"]);

							// A positive result is re-added with the text before "+" plus the new
							// value, e.g. "ATK+10" becomes "ATK+6"; zero or less drops the bonus.
							// A display_status without "+" makes IndexOf return -1 and Remove
							// throw.
							if (calc > 0)
							{
								var param = new JsonDictionary(null);
								var name = (string) before_param["display_status"];
								param.Add("display_status", new JsonObject(name.Remove(name.IndexOf("+")) + calc.ToString()));
								param.Add("value", new JsonObject(calc));
								param.Add("param_type_name", new JsonObject(before_param["param_type_name"]));
								before.Add(param);
							}
						}
					}
				}
			}

			return new JsonObject(before);
		}

		private void SetExpanderIcons()
		{
			var beforeExpanders = (JsonCollection) m_args.selectEquipment["expanders"];

			int usedSlotCount = !m_args.selectEquipment.ContainsKey("used_slot_count") ? 0 : (int) m_args.selectEquipment["used_slot_count"];
			int i;
			for (i = 0; i < view.beforExpanders.Length; i++)
			{
				// Slot i is shown only when i is below slot_count; the first usedSlotCount slots
				// show attached expanders and the rest an empty icon. E.g. slot_count 3, used 1,
				// four icons: 0 filled, 1 and 2 empty, 3 hidden.
				if ((int) m_args.selectEquipment["slot_count"] - 1 >= i)
				{
					view.beforExpanders[i].gameObject.SetActive(true);

					if (usedSlotCount > i)
					{
						view.beforExpanders[i].SetItem((int) beforeExpanders[i]["icon_id"],
							(bool) beforeExpanders[i]["is_extended"], false);
					}
					else
					{
						view.beforExpanders[i].SetItem(0, false, false);
					}
				}
				else
				{
					view.beforExpanders[i].gameObject.SetActive(false);
				}
			}

			var expanderSeqIds = m_args.selectExpanders.Select(expander => (int)expander["expander_seq_id"]).ToArray();

			// Remaining expanders are the attached ones whose seq id is not selected, packed to
			// the front so they fill the lowest slots in the after row.
			var afterExpanders = new JsonCollection(beforeExpanders.Where(expander => !expanderSeqIds.Contains((int)expander["expander_seq_id"])).ToList());

			for (var n = 0; n < view.afterExpanders.Length; n++)
			{
				if ((int) m_args.selectEquipment["slot_count"] - 1 >= n)
				{
					view.afterExpanders[n].gameObject.SetActive(true);

					if (afterExpanders.Count > n)
					{
						view.afterExpanders[n].SetItem((int) afterExpanders[n]["icon_id"],
							(bool) afterExpanders[n]["is_extended"], false);
					}
					else
					{
						view.afterExpanders[n].SetItem(0, false, false);
					}
				}
				else
				{
					view.afterExpanders[n].gameObject.SetActive(false);
				}
			}
		}

		private void OnViewAdd()
		{
			view.closeButton.OnClickAsObservable()
			    .Subscribe(_ => OnClickCloseButton());

			view.returnButton.OnClickAsObservable()
					.Subscribe(_ => OnClickCloseButton());

			view.confirmButton.OnClickAsObservable()
			    .Subscribe(_ => OnClickConfirmButton());
		}

		private void OnClickCloseButton()
		{
			RemoveSelf(new Result(false));
		}

		private void OnClickConfirmButton()
		{
			// Disabled so a repeated tap cannot send the RPC twice; nothing here enables it again.
			view.confirmButton.interactable = false;

			var expanderSeqIds = m_args.selectExpanders.Select(i => (int)i["expander_seq_id"]).ToArray();
			var equipmentSeqId = (int)m_args.selectEquipment["equipment_seq_id"];
			var command = EquipmentExpanderBox.DetachExpanders(equipmentSeqId, expanderSeqIds);

			engine.rpc.Call(command, OnRpcExpanderStrong);
		}

		private void OnRpcExpanderStrong(JsonObject result)
		{
			var resultInfo = (JsonDictionary) result;

			var args = new ExpanderDetachAnimationAction.Args(resultInfo);

			// Result(true) is sent only once the animation popup's completion callback runs.
			dispatcher.AddPopupAction<ExpanderDetachAnimationAction>(args, (a) =>
			{
				RemoveSelf(new Result(true));
			});
		}
	}
}
