/*
 * A clickable map cell sprite that keeps its BattlefieldCell model and plays the named cell
 * animation on Initialize. It can also play a one-shot parts animation, and on a pointer click it
 * plays the click sound and then raises ClickEvent with the cell itself.
 */
using UnityEngine;
using LWF;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Brirezo.Models;
using Brirezo.Components;
using Or.Display;
using Brirezo.Battle;
using Brirezo.AS;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Views.BattlefieldMap {
	
	public class Cell : Brirezo.AS.Sprite, IPointerClickHandler {
		
		[SerializeField]
		private UILWFObject m_cellView;
		
		[SerializeField]
		private UILWFObject m_cellParts;
		
		private BattlefieldCell m_model;
		
		/// <summary>
		/// Invoked on click with no null check, so a ClickEvent handler has to be attached before
		/// the cell can be clicked.
		/// </summary>
		private Action<Cell> m_clickEvent;
		
		public event Action<Cell> ClickEvent
		{
			add
			{
				m_clickEvent = (Action<Cell>) Delegate.Combine(m_clickEvent, value);
			}
			remove
			{
				m_clickEvent = (Action<Cell>) Delegate.Remove(m_clickEvent, value);
			}
		}
		
		public BattlefieldCell model {
			get {
				return m_model;
			}
		}
		
		/// <summary>
		/// Returns the world position of the cell view's transform.
		/// </summary>
		public Vector3 lefttop {
			get {
				return m_cellView.transform.position;
			}
		}
		
		public void Initialize(BattlefieldCell cell, string cellName) {
			
			m_model = cell;
			
			m_cellView.Play(cellName);
		}
		
		/// <summary>
		/// An empty or omitted sortingLayerName leaves the SortingElement's layer as it was.
		/// onComplete is passed straight to the parts animation.
		/// </summary>
		public void PlayOnceParts(string sortingLayerName = "", Action onComplete = null) {
			
			if (!string.IsNullOrEmpty(sortingLayerName)) {
				
				m_cellParts.GetComponent<SortingElement>().sortingLayerName = sortingLayerName;	
			}
			
			m_cellParts.PlayOnce(1, onComplete);
		}
		
		public void OnPointerClick(PointerEventData eventData) {
			
			var sound = Or.DI.Container.Get<SoundService>();
			
			sound.Se.Play(SystemSoundType.Codes.CLICK, true);
			
			m_clickEvent(this);
		}
	}
}
