/*
 * Runs the costume change popup for one card and one costume equipment. Loading fills the
 * equipment header, marks which job-rank slots can be chosen, loads one preview texture per path,
 * spawns stopped preview units and wires the close, look and change buttons. Clicking a slot that
 * has a unit selects it and plays only that unit. The look toggle rebuilds every unit for the ally
 * or enemy view and clears the selection. Change equips the item and, unless common_imaged is set,
 * also sets the costume for the chosen rank, then closes with the server reply. m_clicked blocks
 * clicks briefly after each handled one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views.AllUnit;
using Or.Serialization;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using UniRx;
using UniRx.Triggers;


namespace Brirezo.Views
{
	public class AllUnitCostumeChangeAction : Brirezo.Core.Action<Brirezo.Views.AllUnitCostumeChangeView>
	{
		private AllUnitCostumeChangeAction.Args m_args;
		private Brirezo.Views.AllUnit.AllUnit3DChara m_selectChara;
		/// <summary>
		/// Set for 0.35 s by WaiteButton after a handled click. Handlers that see it true ignore
		/// the click.
		/// </summary>
		private bool m_clicked = false;
		/// <summary>
		/// Slots enabled for selection; textures and units are made only for these.
		/// </summary>
		private List<Brirezo.Views.AllUnit.AllUnit3DChara> m_3dChara = new List<Brirezo.Views.AllUnit.AllUnit3DChara>();
		private List<Brirezo.Views.AllUnit.AllUnitCostumeUnit> m_units = new List<Brirezo.Views.AllUnit.AllUnitCostumeUnit>();
		/// <summary>
		/// Keyed by image path. A null value marks a load in progress, so a repeated path is not
		/// requested twice, and switching back to a look already loaded reuses its texture.
		/// </summary>
		private Dictionary<string, PaletteImageTexture> m_textures = new Dictionary<string, PaletteImageTexture>();

		protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
		{
			// Other arg types give null here, and every later step reads m_args.
			m_args = eventData.args as AllUnitCostumeChangeAction.Args;
				
			yield return base.StartCoroutine(Initialize());
				
			yield return base.StartCoroutine(SetCharaButtons());
				
			yield return base.StartCoroutine(LayoutCharacter("enemy"));
				
			// The popup opens on the enemy look, and Change stays disabled until a slot is picked.
			view.ChangeBUtton.interactable = false;
				
				System.Action<UniRx.Unit> onNext = (UniRx.Unit _) => {
					RemoveSelf(null);
				};
			UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.UnityUIComponentExtensions.OnClickAsObservable(view.header.closeButton), onNext);
				
				System.Action<UniRx.Unit> onNext1 = (UniRx.Unit _) => {
					OnClickLookChangeButton();
				};
			UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.UnityUIComponentExtensions.OnClickAsObservable(view.lookChangeButton), onNext1);
			
				System.Action<UniRx.Unit> onNext2 = (UniRx.Unit _) => {
					OnClickChangeButton();
				};
			UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.UnityUIComponentExtensions.OnClickAsObservable(view.ChangeBUtton), onNext2);
			yield break;
		}

		private IEnumerator Initialize()
		{
			// The caution is hidden only when common_imaged is present and equals 1. A missing key
			// counts as not set.
			if (m_args.costumeInfo.ContainsKey("common_imaged") && (int)m_args.costumeInfo["common_imaged"] == 1)
			{
				view.caution.SetActive(false);
			}
			else
			{
				view.caution.SetActive(true);
			}
			view.equipIcon.Load(ImageHelper.GetEquipmentIconPath((int)m_args.costumeInfo["icon_id"]), -1f, false);
			view.equipName.text = ((string)m_args.costumeInfo["equipment_name"]);
			yield break;
		}

		private IEnumerator SetCharaButtons()
		{
			for (int i = 0; i < view.characterList.Count; i++)
			{
				// With common_imaged set, only slot 0 is enabled and initialized, with rank
				// argument 0. The other slots are marked off and left uninitialized.
				if (m_args.costumeInfo.ContainsKey("common_imaged") && (int)m_args.costumeInfo["common_imaged"] == 1)
				{
					if (i == 0)
					{
						view.characterList[i].frame.state = "on";
						m_3dChara.Add(view.characterList[i]);
							
						yield return view.characterList[i].Initialize(i, m_args.card, m_args.costumeInfo);
					}
					else
					{
						view.characterList[i].frame.state = "off";
					}
				}
				else
				{
					// Otherwise slot i stands for rank baseJobRank + i and is enabled up to the
					// card's current rank. With base 1 and rank 3, slots 0 to 2 are on and later
					// ones are off. Every slot is initialized, whether on or off.
					if ((i > (int)(m_args.card.jobRank - m_args.card.baseJobRank)))
					{
						view.characterList[i].frame.state = "off";
					}
					else
					{
						view.characterList[i].frame.state = "on";
						
						m_3dChara.Add(view.characterList[i]);
					}
					
					yield return view.characterList[i].Initialize(m_args.card.baseJobRank + i, m_args.card, m_args.costumeInfo);
				}
				
				// Off slots are subscribed too. OnClickChara ignores them because no unit is
				// spawned for them.
				view.characterList[i].ClickCharaEvent += OnClickChara;
			}
			yield break;
		}

		private IEnumerator LayoutCharacter(string allyOrEnemy = "enemy")
		{
			Or.DI.Container.Get<Brirezo.Services.ModalService>(null).OpenLoading(null);
			
			Brirezo.Services.ParallelRequest req = new Brirezo.Services.ParallelRequest();
			// This reads common_imaged with the same ContainsKey check used above.
			bool commonImaged = m_args.costumeInfo.ContainsKey("common_imaged") && (int)m_args.costumeInfo["common_imaged"] == 1;
			
			// Only enabled slots request textures, with one request per distinct path.
			System.Action<Brirezo.Views.AllUnit.AllUnit3DChara> action = delegate (Brirezo.Views.AllUnit.AllUnit3DChara u)
			{
				string path = this.Get3DCharaImgPath(u.jobRank, commonImaged, allyOrEnemy);
				if (this.m_textures.ContainsKey(path))
				{
					return;
				}
				
				this.m_textures.Add(path, null);
				
				req.LoadExternal<PaletteImageTexture>(path, delegate (string loadedPath, PaletteImageTexture asset)
				{
					this.m_textures[path] = asset;
				});
			};
			this.m_3dChara.ForEach(action);
				
			// Runs once all requests finish. Old units are destroyed and one unit is spawned per
			// enabled slot, so switching looks never stacks units.
			req.RequestWait(delegate
			{
				this.m_units.ForEach(delegate (Brirezo.Views.AllUnit.AllUnitCostumeUnit unit)
				{
					UnityEngine.Object.Destroy(unit.gameObject);
				});
				this.m_units.Clear();
					
				this.m_3dChara.ForEach(delegate (Brirezo.Views.AllUnit.AllUnit3DChara chara)
				{
					string path = this.Get3DCharaImgPath(chara.jobRank, commonImaged, allyOrEnemy);
					
					Brirezo.Views.AllUnit.AllUnitCostumeUnit newUnit = UnityEngine.Object.Instantiate<Brirezo.Views.AllUnit.AllUnitCostumeUnit>(view.unitPrefab);
					// The unit is parented to the slot in characterList whose jobRank matches.
					newUnit.transform.SetParent((from i in view.characterList where i.jobRank == chara.jobRank select i).FirstOrDefault<Brirezo.Views.AllUnit.AllUnit3DChara>().charaCanvas);
						
					newUnit.Initialize(m_args.card, m_textures[path], chara);
					newUnit.transform.localPosition = new Vector3(-1f, -78f, 1f);
						
					// Started on idle and stopped at once; OnClickChara plays only the selected
					// unit.
					newUnit.Play("idle");
					m_units.Add(newUnit);
					newUnit.Stop();
				});
					
				Or.DI.Container.Get<Brirezo.Services.ModalService>(null).CloseLoading(false);
			});
			// The coroutine ends right after queuing the requests, and the callback, not this
			// line, closes the loading modal.
			yield break;
		}

		private void OnClickLookChangeButton()
		{
			if (this.m_clicked)
			{
				return;
			}
			this.setIsButtonClick();
			// The selection is dropped because the units it refers to are about to be rebuilt.
			if (this.m_selectChara != null)
			{
				Brirezo.Views.AllUnit.AllUnit3DChara selected = (from i in view.characterList where i.jobRank == this.m_selectChara.jobRank select i).FirstOrDefault<Brirezo.Views.AllUnit.AllUnit3DChara>();
				
				selected.selectImg.SetActive(false);
				this.m_selectChara = null;
			}
			// Any key other than "ally" switches to ally, so the look alternates between the two.
			if (view.lookChangeButton.gameObject.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey == "ally")
			{
				view.lookChangeButton.gameObject.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = "enemy";
				base.StartCoroutine(LayoutCharacter("enemy"));
			}
			else
			{
				view.lookChangeButton.gameObject.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = "ally";
				base.StartCoroutine(LayoutCharacter("ally"));
			}
			view.ChangeBUtton.interactable = false;
		}

		private void OnClickChangeButton()
		{
			if (this.m_selectChara == null)
			{
				return;
			}
			if (this.m_clicked)
			{
				return;
			}
			this.setIsButtonClick();
			base.StartCoroutine(ChangeCostume());
		}

		private IEnumerator ChangeCostume()
		{
			Or.DI.Container.Get<Brirezo.Services.ModalService>(null).OpenLoading(null);
			Brirezo.Services.RpcService.Response response = base.engine.rpc.ObtainResponse();
			long[] equipmentSeqId = new long[]
			{
				m_args.equipmentSeqId
			};
			
			// One response object is reused for both calls, so the result passed back comes from
			// the last call made.
			yield return base.engine.rpc.CallWait(Brirezo.Commands.CardBox.Equip(this.m_args.card.cardSeqId, equipmentSeqId), response);
			
			// With common_imaged set, equipping is the whole change and no rank is sent.
			if (m_args.costumeInfo.ContainsKey("common_imaged") && (int)m_args.costumeInfo["common_imaged"] == 1)
			{
				Or.DI.Container.Get<Brirezo.Services.ModalService>(null).CloseLoading(false);
				
				RemoveSelf(new Brirezo.Views.AllUnitCostumeChangeAction.Result(response.result.dictionary));
				yield break;
			}
			
			long jobRank = this.m_selectChara.jobRank;
			yield return base.engine.rpc.CallWait(Brirezo.Commands.CardBox.ChangeCostume(this.m_args.card.cardSeqId, jobRank), response);
				
			Or.DI.Container.Get<Brirezo.Services.ModalService>(null).CloseLoading(false);
				
			RemoveSelf(new Brirezo.Views.AllUnitCostumeChangeAction.Result(response.result.dictionary));
			yield break;
		}

		private void OnClickChara(Brirezo.Views.AllUnit.AllUnit3DChara chara)
		{
			// Clicking the selected slot again, or a slot without a spawned unit, does nothing and
			// does not start the click lock.
			if (this.m_clicked || (this.m_selectChara != null && chara.jobRank == this.m_selectChara.jobRank))
			{
				return;
			}
			if ((from i in this.m_units where i.chara.jobRank == chara.jobRank select i).FirstOrDefault<Brirezo.Views.AllUnit.AllUnitCostumeUnit>() == null)
			{
				return;
			}
			this.setIsButtonClick();
			Or.DI.Container.Get<Brirezo.Services.ModalService>(null).OpenLoading(null);
			Or.DI.Container.Get<Brirezo.Services.SoundService>(null).Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK, true);
			this.m_selectChara = (from i in view.characterList where i.jobRank == chara.jobRank select i).FirstOrDefault<Brirezo.Views.AllUnit.AllUnit3DChara>();
				
			// All highlights and all units are reset before the chosen one is shown, so only one
			// slot looks selected.
			using (List<Brirezo.Views.AllUnit.AllUnit3DChara>.Enumerator characterEnumerator = view.characterList.GetEnumerator())
			{
				while (characterEnumerator.MoveNext())
				{
					Brirezo.Views.AllUnit.AllUnit3DChara character = characterEnumerator.Current;
					character.selectImg.SetActive(false);
				}
			}
				
			using (List<Brirezo.Views.AllUnit.AllUnitCostumeUnit>.Enumerator unitEnumerator = this.m_units.GetEnumerator())
			{
				while (unitEnumerator.MoveNext())
				{
					Brirezo.Views.AllUnit.AllUnitCostumeUnit unitChara = unitEnumerator.Current;
					unitChara.Stop();
				}
			}
				
			(from i in this.m_units where i.chara.jobRank == chara.jobRank select i).FirstOrDefault<Brirezo.Views.AllUnit.AllUnitCostumeUnit>().Play("idle");
			view.ChangeBUtton.interactable = true;
			this.m_selectChara.selectImg.SetActive(true);
			Or.DI.Container.Get<Brirezo.Services.ModalService>(null).CloseLoading(false);
		}

		private void OnViewAdd()
		{
		}

		private IEnumerator WaiteButton()
		{
			// Handlers that check m_clicked stay blocked until 0.35 s have passed.
			this.m_clicked = true;
			yield return new WaitForSeconds(0.35f);
			this.m_clicked = false;
			yield break;
		}

		private void setIsButtonClick()
		{
			StopCoroutine(WaiteButton());
			StartCoroutine(WaiteButton());
		}

		private string Get3DCharaImgPath(long jobRank, bool commonImaged, string allyOrEnemy)
		{
			// The path depends on card id, hash, costume image, rank, look and common_imaged, and
			// it also serves as the m_textures key.
			return ImageHelper.GetChara3DPath((int)m_args.card.cardId, m_args.card.hash, (int)m_args.costumeInfo["image_id"], (int)jobRank, "idle", allyOrEnemy, commonImaged);
		}
		
		public class Args : ActionArgs
		{
			public readonly Models.Card card;
			public readonly JsonDictionary costumeInfo;
			public readonly long equipmentSeqId;
			
			public Args(Models.Card card, JsonDictionary costumeInfo, long equipmentSeqId)
			{
				this.card = card;
				this.costumeInfo = costumeInfo;
				this.equipmentSeqId = equipmentSeqId;
			}
		}
		public class Result : ActionResult
		{
			/// <summary>
			/// Server reply from the last call made in ChangeCostume.
			/// </summary>
			public JsonDictionary result;

			public Result(JsonDictionary result)
			{
				this.result = result;
			}
		}
	}
}
