/*
 * Holds the inspector-assigned parts of the quest-entry popup: stage title, loot, speed buttons,
 * note text, close button, deck selector, helper selection and large-boss controls. It has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Services;
using Or.Serialization;

namespace Brirezo.Views
{
	/// <summary>
	///   クエスト突入確認ポップアップViewクラス.
	/// </summary>
	public class QuestDeckPopupView : Brirezo.Core.View
	{
		/// <summary>ステージ名・フードコスト.</summary>
		public QuestDeckPopup.Title title;

		/// <summary>戦利品.</summary>
		public QuestDeckPopup.Recieve recieve;

		/// <summary>倍速ボタン.</summary>
		public QuestDeckPopup.SkipButtons skipButtons;

		/// <summary>ステージの注意書き.</summary>
		public Text noteText;

		/// <summary>閉じるボタン.</summary>
		public Button closeButton;

		/// <summary>デッキセレクター.</summary>
		public DeckSelector deckSelector;

		/// <summary>助っ人選択.</summary>
		public QuestDeckPopup.HelperUnit helperUnit;

		/// <summary>
		/// The large-boss title, items and enter buttons are grouped here; nothing in this class
		/// toggles them.
		/// </summary>
		public Image oparation_title;
		public GameObject LargeBossItems;

		public Button LargeBossEnterButton;
		public Button DeckSelectOnlyButton;

		public Button skillSetButton;
	}
}
