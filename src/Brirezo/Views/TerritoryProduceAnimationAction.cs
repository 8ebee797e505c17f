using UnityEngine;

using System.Collections;

using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;


namespace Brirezo.Views
{
	/// <summary>
	/// Plays the crafting animation, then the quality shine, then opens the product result popup
	/// and closes itself.
	/// </summary>
	public class TerritoryProduceAnimationAction : Action<TerritoryProduceAnimationView>
	{
		//インゴット生産の演出（アイテム製作の演出）
		public class Args : ActionArgs
		{
			public readonly JsonDictionary resultInfo;
			public readonly JsonDictionary selectProductInfo;

			public Args(JsonDictionary resultInfo, JsonDictionary selectProductInfo)
			{
				this.resultInfo = resultInfo;
				this.selectProductInfo = selectProductInfo;
			}
		}

		#region VARIABLE
		private Args m_args;
		private string m_effectType;
		private string m_animationPath;
        #endregion

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			//エフェクト名HMLの判定
			yield return StartCoroutine(SetEffectType());
			yield return StartCoroutine(SetProductAnim());

			yield break;
		}

		private IEnumerator SetEffectType()
		{
			JsonDictionary effects = null;

			if(m_args.resultInfo.ContainsKey("effects")) {
				effects = (JsonDictionary)m_args.resultInfo["effects"];
			}

			if(effects == null) {
				m_effectType = "shine";
			} else {
				// One shine level per effect. Any count above 3 leaves m_effectType unset.
				switch(effects.Count) {
				case 0: m_effectType = "shine"; break;
				case 1: m_effectType = "shine_normal"; break;
				case 2: m_effectType = "shine_good"; break;
				case 3: m_effectType = "shine_great"; break;
				}
			}
			
			yield break;
		}

		private IEnumerator SetProductAnim()
		{
			m_animationPath = "lwf/sp_equipment_make.lwfdata/sp_equipment_make";
            
			// The key is checked first, so a result without "is_miracle" keeps the normal
			// animation.
			if(m_args.resultInfo.ContainsKey("is_miracle") ==true && (bool)m_args.resultInfo["is_miracle"] ==true) {
               	//奇跡
				m_animationPath = "lwf/sp_equipment_make_miracle.lwfdata/sp_equipment_make_miracle";
			}

			yield break;
		}

		/// <summary>
		/// Raises the view add event.
		/// </summary>
		private void OnViewAdd()
		{
			StartCoroutine(OnStartAnimation());
		}

		/// <summary>
		/// Raises the start animation event.
		/// </summary>
		private IEnumerator OnStartAnimation()
		{
			view.charaPlayer.Load(m_animationPath);
			view.charaPlayer.AttachMovie("chara").GotoAndPlay(1);

			bool flg = false;
			while (flg != true) {
				// Fire and make sounds play on these six frames, spaced 16 frames apart from frame
				// 13. Because the check runs once per rendered frame, a frame skipped by the
				// player loses its sound.
				if (view.charaPlayer.currentMovie.currentFrame == 13 || view.charaPlayer.currentMovie.currentFrame == 29 || view.charaPlayer.currentMovie.currentFrame == 45 || view.charaPlayer.currentMovie.currentFrame == 61 || view.charaPlayer.currentMovie.currentFrame == 77 || view.charaPlayer.currentMovie.currentFrame == 93) {
					Or.DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.PRODUCT_FIRE);
					Or.DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.PRODUCT_MAKE);
				}
				// The loop only exits when exactly the last frame is observed.
				if (view.charaPlayer.currentMovie.currentFrame == view.charaPlayer.currentMovie.totalFrames) {
					view.charaPlayer.currentMovie.Stop ();
					flg = true;
				}

				yield return null;
			}

			StartCoroutine(OnCompleteShineAnimation ());
			yield break;
		}

		/// <summary>
		/// Raises the complete shine animation event.
		/// </summary>
		private IEnumerator OnCompleteShineAnimation()
		{
			view.shinePlayer.AttachMovie(m_effectType).GotoAndPlay(1);
			Or.DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.PRODUCT_SUCCESS);

            // Waits for the shine to play to its end, assuming about 30 frames per second and
            // counting one frame fewer; for example, a 31-frame shine waits about 1 second.
            yield return new WaitForSeconds(0.0333f * view.shinePlayer.currentMovie.totalFrames - 0.0333f);

			view.shinePlayer.currentMovie.Stop();

			OnCompleteAnimation();
		}

		/// <summary>
		/// Raises the complete animation event.
		/// </summary>
		private void OnCompleteAnimation()
		{
            var args = new TerritoryProductResultAction.Args(m_args.resultInfo, m_args.selectProductInfo);
            // The result popup is queued before this action removes itself, so the two never leave
            // a gap with neither shown.
            dispatcher.AddPopupAction<TerritoryProductResultAction>(args);
			RemoveSelf();
		}
	}
}
