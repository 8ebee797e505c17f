/*
 * Ticks a NumberEffect by hand. Before Play each frame does nothing; after Play each frame calls
 * its Update, and once it reports finished the effect is disposed and this GameObject is
 * destroyed.
 */
using Brirezo.AS;
using Brirezo.Battle;
using Brirezo.Models;
using UnityEngine;

namespace Brirezo.Views.BattlefieldMap {
	public class NumberEffectWrapper: Brirezo.AS.Sprite {
		
		private bool m_isPlay;
		
		private NumberEffect m_effect;
		
		public void Initialize(NumberEffect effect) {
			
			m_effect = effect;
		}
		
		public void Play() {
			
			m_effect.Play();
			
			m_isPlay = true;
		}
		
		public void Update() {
			
			if (m_isPlay == false) {
				return;
			}
			
			m_effect.Update();
			

			if (m_effect.isFinish) {
				
				m_effect.Dispose();
				
				GameObject.Destroy(gameObject);
			}
		}
	}
}
