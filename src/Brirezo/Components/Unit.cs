/*
 * Drives a sprite-sheet character. Initialize stores the Card model and the textures by animation
 * name, Play hands a texture and frame count to the child SpriteAnimator, and Update advances it.
 * Update does nothing until a Play call sets m_isPlay. After that it steps the animator only on
 * updates where the FrameController created in Start returns true. The model must be set before
 * slot is read.
 */
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.SpriteCache;
using Brirezo.Battle.Helpers;

namespace Brirezo.Components
{
	/// <summary></summary>
	public class Unit : MonoBehaviour
	{
		#region お気に入り
		//=====================================================/
		// Inner Event
		//=====================================================/
		public virtual void Initialize(){
			
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		public void Initialize( Card model, PaletteImageTexture texture ){
			// The single texture is stored under "idle", so afterwards only Play("idle") finds a
			// texture.
			m_textures = new Dictionary<string, PaletteImageTexture>(){
				{ "idle", texture }
			};
			
			this.model = model;
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		public void Initialize( Card model, Dictionary<string, PaletteImageTexture> textures ){
			
			// Copies the caller's dictionary, so later changes to it do not affect this unit.
			m_textures = new Dictionary<string, PaletteImageTexture>( textures );
			this.model = model;
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		private List<AnimationInfo> animationInfoList{
			get {
				// The list is rebuilt and its JSON parsed on every access, and Play reads it once
				// per call.
				return new List<AnimationInfo>() {
					new AnimationInfo((Or.Serialization.JsonDictionary)Or.Serialization.Json.Deserialize(
						"{\"key\":\"idle\", \"frames\":12, \"loop\":1}}"
					)),
					
					new AnimationInfo((Or.Serialization.JsonDictionary)Or.Serialization.Json.Deserialize(
						"{\"key\":\"run\", \"frames\":8, \"loop\":1}"
					)),
					
					new AnimationInfo((Or.Serialization.JsonDictionary)Or.Serialization.Json.Deserialize(
						"{\"key\":\"damage\", \"frames\":2, \"loop\":0}"
					)),
				};
			}
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		public void Play( string animationName = "idle" ){
			// The name is looked up both here and in m_textures. A name missing from the textures
			// makes the dictionary indexer throw KeyNotFoundException.
			var info = this.animationInfoList.Find( ( AnimationInfo i ) => { return i.key == animationName; } );
			
			m_isPlay = true;
			
			this.animator.SetTexture(
				m_textures[animationName],
				info.frames,
				ImageHelper.CHARA_3D_CELL_SIZE
				);
			
			this.animator.Play(true);
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		public void Play( SpritePack pack ){
			m_isPlay = true;
			
			this.animator.SetTexture(
				pack.texture,
				pack.frames,
				ImageHelper.CHARA_3D_CELL_SIZE
				);
			
			// Loops only when pack.loop is above zero, whereas the named overload always passes
			// true.
			this.animator.Play(pack.loop > 0);
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		void Start(){
			m_frameController = new FrameController(15);
			
		}
		
		//=====================================================/
		// Event
		//=====================================================/
		void Update(){
			if( !m_isPlay ) { return; }
			
			// Uses Time.smoothDeltaTime, so the animation rate follows a smoothed frame time
			// rather than the raw delta.
			if( !m_frameController.AdvanceFrame(Time.smoothDeltaTime)) { return; }
			
			animator.UpdateFrame();
		}
		
		
		//=====================================================/
		// 
		//=====================================================/
		public SpriteAnimator animator
		{
			get
			{
				// Finds the first SpriteAnimator in this object or its children and caches it.
				return m_animator != null ? m_animator : (m_animator = GetComponentInChildren<SpriteAnimator>());
			}
		}
		public Card model { get; private set;}
		public long slot { get { return model.slot; } }
		
		SpriteAnimator m_animator;
		bool m_isPlay;
		
		FrameController m_frameController;
		
		Dictionary<string, PaletteImageTexture> m_textures;
		#endregion
	}
}
