/*
 * Shows buff and debuff icons in two separate containers. Each public setter first destroys every
 * child of its container, then instantiates one copy of the icon-loader prefab per string, passes
 * it the string and parents it to the container, so each call replaces the whole set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brirezo.Views.BattlefieldMap {
	
	public class BuffIndicator : MonoBehaviour {
		
		[SerializeField]
		private GameObject m_buffArea;
		
		[SerializeField]
		private GameObject m_debuffArea;
		
		[SerializeField]
		private GameObject m_statusIconLoader;
		
		public void SetBuff(List<string> buffs) {
			
			ClearBuff(m_buffArea);
			SetBuff(m_buffArea, buffs);
		}
		
		public void SetDebuff(List<string> buffs) {
			
			ClearBuff(m_debuffArea);
			SetBuff(m_debuffArea, buffs);
		}
		
		private void SetBuff(GameObject ui, List<string> buffs) {
			
			buffs.ForEach(state => {
				
				var obj = GameObject.Instantiate(m_statusIconLoader);
				var loader = obj.GetComponent<statusIconLoader>();
				
				loader.setImage(state);
				
				obj.transform.SetParent(ui.transform);
			});
		}
		
		private void ClearBuff(GameObject ui) {
			
			Transform[] transforms= ui.GetComponentsInChildren<Transform>();
			
			Array.ForEach(transforms, i => {
				
				// GetComponentsInChildren also returns the container's own transform, so it is
				// skipped here to keep the container itself.
				if (i != ui.transform) {
					GameObject.Destroy(i.gameObject);
				}
			});
		}
	}
}
