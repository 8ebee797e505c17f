/*
 * Parents an Effect under this object and plays it once on Play. From then on it checks every
 * frame and destroys its own GameObject once the effect reports it is finished.
 */
using Brirezo.AS;
using Brirezo.Battle;
using Brirezo.Models;
using UnityEngine;

namespace Brirezo.Views.BattlefieldMap {
	public class EffectWrapper: Brirezo.AS.Sprite {
		
		private bool m_isPlay;
		
		private Effect m_effect;
		
		public void Initialize(Effect effect) {
			
			m_effect = effect;
			m_effect.SetParent(transform);
		}
		
		public void Play() {
			
			m_effect.PlayOnce();
			
			m_isPlay = true;
		}
		
		public void Update() {
			
			if (m_isPlay == false) {
				return;
			}
			
			if (m_effect.isFinish) {
				
				GameObject.Destroy(gameObject);
			}
		}
	}
}
