/*
 * Holds references for the save-data selection screen. Its first two save-data buttons are exposed
 * as the torvatra and guest buttons. Each SavedataButton shows one of three states by activating a
 * single image and hiding the rest.
 */
using System;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;

namespace Brirezo.Views
{
	public class RegistrationView : Core.View
	{
		public enum SavedataButtonType
		{
			DISABLE,
			UNSELECT,
			SELECT,
		}

		[Serializable]
		public class SavedataButton
		{
			public Image disable;
			public Button unselect;
			public Image select;
			public Image selected;
			public bool disabled
			{
				get { return ( null != disable && disable.isActiveAndEnabled ); }
			}

			public void SetButtonType( SavedataButtonType type )
			{
				// Array order matches SavedataButtonType, so the enum cast indexes it; e.g.
				// UNSELECT (1) activates the unselect button. The selected image is never touched
				// here.
				GameObject[] images = { disable==null?null:disable.gameObject,
					unselect==null?null:unselect.gameObject,
					select==null?null:select.gameObject };

				foreach( var image in images )
				{
					if( null != image )
					{
						image.SetActive( false );
					}
				}

				if( null != images[(int)type] )
				{
					images[(int)type].SetActive( true );
				}
			}
		}

		[SerializeField]
		public SavedataButton[] savedataButtons;

		//　DMM用のボタン
		public SavedataButton torvatraSavedataButton
		{
			get { return savedataButtons[0]; }
		}
		// ゲスト用のボタン
		public SavedataButton guestSavedataButton
		{
			get { return savedataButtons[1]; }
		}

		public Text nowFileName;
		public Button torvatraLinkageButton;
		public Button changeButton;
		public Button cancelButton;
		public Button headerCancelButton;
	}

}
