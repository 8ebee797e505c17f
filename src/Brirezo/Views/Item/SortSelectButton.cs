/*
 * A button that, once selected, disables itself and switches its ImageSelector to "on" until
 * Unselect restores "off" and interactivity. Awake fetches the Button and the ImageSelector, so
 * both must be on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using System;
using UnityEngine.Events;

namespace Brirezo.Views.Item
{
	public class SortSelectButton : MonoBehaviour
	{
		public event Action SelectedEvent;

		[SerializeField]
		private UnityEngine.UI.Image _caption;

		private bool _selected = false;
		public  bool  selected
		{
			get { return _selected; }
		}

		private Button        _button;
		private ImageSelector _selector;

		public Sprite caption
		{
			set { _caption.sprite = value; }
		}
		void Awake()
		{
			_button   = GetComponent<Button>();
			_selector = GetComponent<ImageSelector>();
			_button.onClick.AddListener(OnClick);
		}

		void OnClick()
		{
			Select();
		}

		/// <summary>
		/// Selecting a button that is already selected does nothing and raises no SelectedEvent,
		/// and Unselect never raises it.
		/// </summary>
		public void Select()
		{
			if (!_selected)
			{
				_selector.selectedKey = "on";
				_button.interactable  = false;
				_selected             = true;

				OnSelected();
			}
		}

		private void OnSelected()
		{
			if (SelectedEvent != null)
				SelectedEvent();
		}

		public void Unselect()
		{
			if (_selected)
			{
				_selector.selectedKey = "off";
				_button.interactable  = true;
				_selected             = false;
			}
		}

	}
}
