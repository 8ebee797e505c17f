/*
 * Shows a confirmation panel for a chosen gacha card. Popup darkens the screen, fills the panel
 * from the card's JSON envelope, slides the panel in, and then fades in the buttons. The buttons
 * get their listeners only after both tweens finish, through iTween oncomplete callbacks that are
 * named by string and sent to this game object. Accept raises AcceptEvent with the stored
 * envelope, sprite and texture, while cancel hides the darken layer. Both paths remove the
 * listeners first, so further taps do nothing until the next Popup adds them again.
 */
using System;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Types;

using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class GachaSelectConfirmAction : Brirezo.Core.Action<GachaSelectConfirmView> {
		JsonObject _envelope;
		Sprite _iconSprite;
		PaletteImageTexture _modelTexture;

		public delegate void OnAccept(JsonObject envelope, Sprite iconSprite, PaletteImageTexture modelTexture);
		public event OnAccept AcceptEvent;

		public GachaSelectConfirmAction() {
		}


		/// <summary>
		/// The panel fields are filled before StartAnimation runs, so the slide-in already shows
		/// the card's data.
		/// </summary>
		public void Popup(JsonObject envelope, Sprite iconSprite, PaletteImageTexture modelTexture) {
			Show();
			SetResume(envelope, iconSprite, modelTexture);
			StartAnimation();
		}

		private void Show() {
			view.darken.SetActive(true);
		}

		/// <summary>
		/// Keeps the three arguments so OnClickAccept can pass them back unchanged. Every envelope
		/// key except honor_name is read without a presence check.
		/// </summary>
		private void SetResume(JsonObject envelope, Sprite iconSprite, PaletteImageTexture modelTexture) {
			_envelope = envelope;
			_iconSprite = iconSprite;
			_modelTexture = modelTexture;

			view.icon.sprite = iconSprite;
			// The honor name is optional; when it is missing or empty the text object is hidden.
			if (envelope.dictionary.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)envelope["honor_name"])) {
				view.honorName.text = (string)envelope["honor_name"];
				view.honorName.gameObject.SetActive(true);
			} else {
				view.honorName.gameObject.SetActive(false);
			}
			view.cardName.text = (string)envelope["card_name"];
			view.hp.number = (int)envelope["max_hp"];
			view.attack.number = (int)envelope["attack"];
			view.defence.number = (int)envelope["defence"];
			view.mattack.number = (int)envelope["mattack"];
			view.mdefence.number = (int)envelope["mdefence"];
			view.description.text = (string)envelope["description"];
			view.jobIcon.Initialize((int)envelope["job_id"]);
			view.jobRankStars.Refresh((int)envelope["base_job_rank"], (int)envelope["max_job_rank"]);
			// The job row is found by matching both job_id and base_job_rank, so the master Jobs
			// table is expected to hold a row for that exact pair.
			view.jobName.text = engine.master.Get<Jobs>().rows.Find(row => (row.jobId == (int)envelope["job_id"] && row.jobRank == (int)envelope["base_job_rank"])).jobName;
			view.model.paletteImageTexture = modelTexture;
		}

		private void StartAnimation() {
			// The buttons stay hidden while the resume object moves from y -512 to its placed
			// position over 0.75 s with a cubic ease-out.
			view.buttons.SetActive(false);
			iTween.MoveFrom(view.resume, iTween.Hash(
				"y", -512,
				"time", 0.75f,
				"easetype", "easeOutCubic",
				"oncomplete", "OnEnterComplete", "oncompletetarget", gameObject
			));
		}

		/// <summary>
		/// iTween calls this by its string name through oncomplete, so renaming it breaks the
		/// chain. It fades the buttons in from alpha 0 over 0.2 s before the listeners are
		/// attached.
		/// </summary>
		private void OnEnterComplete() {
			view.buttons.SetActive(true);
			iTween.FadeFrom(view.buttons, iTween.Hash(
				"alpha", 0f,
				"time", 0.2f,
				"easetype", "linear",
				"oncomplete", "OnButtonEnterComplete", "oncompletetarget", gameObject
			));
		}

		private void OnButtonEnterComplete() {
			ActivateButtons();
		}

		private void ActivateButtons() {
			view.acceptButton.onClick.AddListener(OnClickAccept);
			view.cancelButton.onClick.AddListener(OnClickCancel);
		}

		/// <summary>
		/// AcceptEvent is raised without a null check, so a subscriber has to be attached before
		/// the buttons become active.
		/// </summary>
		private void OnClickAccept() {
			DeactivateButtons();
			AcceptEvent(_envelope, _iconSprite, _modelTexture);
		}

		/// <summary>
		/// Cancel only hides the darken layer. The stored envelope, sprite and texture stay until
		/// the next Popup overwrites them.
		/// </summary>
		private void OnClickCancel() {
			DeactivateButtons();
			Hide();
		}

		private void DeactivateButtons() {
			view.acceptButton.onClick.RemoveListener(OnClickAccept);
			view.cancelButton.onClick.RemoveListener(OnClickCancel);
		}

		private void Hide() {
			view.darken.SetActive(false);
		}
	}

	public class GachaSelectConfirmView : Brirezo.Core.View {
		public GameObject darken;
		public GameObject resume;
		public GameObject buttons;
		public Button acceptButton;
		public Button cancelButton;
		public Components.UI.Image icon;
		public Text honorName;
		public Text cardName;
		public Text jobName;
		public JobIcon jobIcon;
		public JobRankStars jobRankStars;
		public NumericText hp;
		public NumericText attack;
		public NumericText defence;
		public NumericText mattack;
		public NumericText mdefence;
		public Text description;
		public PaletteImage model;

		/// <summary>
		/// The overlay starts hidden, and Show in the action is what turns it on.
		/// </summary>
		protected override void Start() {
			darken.SetActive(false);
		}
	}
}
