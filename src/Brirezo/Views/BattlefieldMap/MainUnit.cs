/*
 * The player's unit on the map. Initialize loads the fairy LWF, and SetDirection swaps both the
 * unit's sprite pack and the attached fairy movie to face a movement direction.
 */
using UnityEngine;
using LWF;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brirezo.Models;
using Brirezo.Components;
using Or.Display;
using Brirezo.Battle;
using Brirezo.AS;
using Or.UI;

namespace Brirezo.Views.BattlefieldMap {
	public class MainUnit : Brirezo.Components.Unit {
		
		[SerializeField]
		private LWFPlayer m_fairy;
		
		private Movie m_attachedMovie;
		
		public override void Initialize() {
			
			m_fairy.Load("lwf/sp_fairy.lwfdata/sp_fairy");
		}
		
		public void SetDirection(BattleResourceLoader loader, Brirezo.Models.Unit model, Vector3 direction, string motionName) {
			
			// Detach the fairy movie from the previous call so that only one stays attached.
			if (m_attachedMovie != null) {
				
				m_fairy.lwf._root.DetachMovie(m_attachedMovie);
			}
			
			// choose front or back
			// default is left
			
			var backfrontdirection = direction.y > 0f ? "right" : "left";
			
			// A y above 0 picks "right"; any other y, including 0, picks "left". With "right", a
			// positive x mirrors the unit (-1); with "left", a positive x keeps 1. For example,
			// (1, 1) gives "right" and -1, while (1, -1) gives "left" and 1.
			var scale = 1;
			
			if (backfrontdirection == "right") {
				
				scale = direction.x > 0f ? -1 : 1;
			}
			else {
				
				scale = direction.x > 0f ? 1 : -1;
			}
			
			var frame = loader.GetSpritePack(model, backfrontdirection, motionName);
			
			Play(frame);
			
			var fairyOwner = backfrontdirection == "right" ? "ally" : "enemy";
			
			var linkageKey = string.Format("fairy_{0}_idle", fairyOwner);
			
			// The linkage key is also the instance name. "right" attaches fairy_ally_idle and
			// "left" attaches fairy_enemy_idle.
			m_attachedMovie = m_fairy.lwf._root.AttachMovie(linkageKey, linkageKey);
			
			animator.transform.localScale = new Vector3(scale, 1f, 1f);
		}
	}
}
