/*
 * Displays one character icon with a defeated state. Clear blanks the sprite and sets alpha to 0.
 * Load loads the icon by card id, tints it grey when dead and sets alpha back to 1. m_dead keeps
 * the previous state, so the break effect plays only when an icon changes to dead while animation
 * is requested. In every other dead case the dead marker is shown directly. The effect is
 * instantiated under breakEffectRoot, and the dead marker appears when the animation finalizes.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using Brirezo.Helpers;
using UnityEngine.UI;
using Or.Serialization;

public class DungeonWantedIcon : MonoBehaviour {
	


	/*============================================================================*/
	/*  Inspector                                                                 */
	/*============================================================================*/


	[SerializeField]
	Brirezo.Helpers.ImageLazyLoader Loader_Icon;
	[SerializeField]
	GameObject DeadIcon;
	[SerializeField]
	GameObject breakEffectLWF;
	[SerializeField]
	Transform breakEffectRoot;



	/*============================================================================*/
	/*  Private Properties                                                        */
	/*============================================================================*/


	/// <summary>
	/// 撃破状態（業績アニメーションに使用）
	/// </summary>
	bool m_dead;



	/*============================================================================*/
	/*  context                                                                   */
	/*============================================================================*/


	/// <summary>
	/// アイコンクリア
	/// </summary>
	public void Clear() {
		var uimg = this.Loader_Icon.gameObject.GetComponent<UnityEngine.UI.Image>();
		uimg.sprite = null;
		// Alpha 0 hides the Image. Load restores alpha 1 in both branches.
		uimg.color = new Color (1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// アイコンを読み込む
	/// </summary>
	public void Load( int _card_id, bool _isDead, bool isEffectAnimation = false ) {

		Loader_Icon.Load ( ImageHelper.GetCharaIconPath(_card_id), -1f );
		var uimg = this.Loader_Icon.gameObject.GetComponent<UnityEngine.UI.Image>();

		if (_isDead) {
			uimg.color = new Color (0.7f, 0.7f, 0.7f, 1f);
			// For example, if the icon was alive and the new data says dead with animation on, the
			// effect plays and the marker waits for it to end. If it was already dead, the marker
			// shows at once.
			if (!m_dead && isEffectAnimation != false) PlayEffect ();
			else DeadIcon.SetActive (true);
		}else {
			uimg.color = new Color (1f, 1f, 1f, 1f);
			DeadIcon.SetActive (false);
		}
		// Stored after the branch so the next Load compares against this call's state.
		m_dead = _isDead;

	}


	/// <summary>
	/// エフェクト再生
	/// </summary>
	private void PlayEffect() {
		GameObject _effect = UnityEngine.Object.Instantiate(breakEffectLWF) as GameObject;
		_effect.transform.SetParent ( breakEffectRoot );
		var _recT = _effect.GetComponentInChildren<RectTransform> ();
		// Centres the effect at its parent's origin.
		_recT.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
		var _LWF = _effect.GetComponent<Or.UI.LWFPX> ();
		_LWF.Init ();
		// The end handler is attached before playback starts.
		_LWF.FinalizeEvent += OnPlayEffectEnd;
		_LWF.PlayEndAction_Init ();
	}
	/// <summary>
	/// The animation name argument is ignored. The end of the effect only reveals the dead marker.
	/// </summary>
	private void OnPlayEffectEnd( string _name ) {
		//無表示撃破状態へ
		DeadIcon.SetActive (true);
	}
}
