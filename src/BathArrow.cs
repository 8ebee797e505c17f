/*
 * Bobs an icon up and down. Init or Move start IconMove, which waits LimitTime seconds, then rises
 * faster each frame, reverses at MoveLimit and pauses again at the bottom. Only the isAnimation
 * flag keeps the loop alive, and IconMoveFinalize clears it.
 */
using UnityEngine;
using System.Collections;

public class BathArrow : MonoBehaviour {
	public float LimitTime = 0.25f;
	public float MoveLimit = 3.5f;
	public float MovePow = 5.0f;
	public float MovePowRate = 1.75f;
	public float MovePowLimit = 15.0f;
	public float Moverate = 1.5f;

	private bool isAnimation = false;
	private RectTransform m_IconsRectT;
	private Vector3 m_IconsDefault;

	public void Init(bool _isAnimation = true){

		// GetComponentInChildren checks this object before its children, so the RectTransform that
		// moves may be this object's own.
		m_IconsRectT = this.GetComponentInChildren<RectTransform> ();
		m_IconsDefault = m_IconsRectT.anchoredPosition3D;

		isAnimation = _isAnimation;
		IconMoveInit ();
	}

	private void IconMoveInit() {
		// animation init
		StopCoroutine ("IconMove");
		StartCoroutine ("IconMove");
	}
	
	private IEnumerator IconMove() {
		float Move = 0f;
		float waitTimer = 0f;
		
		while (isAnimation) {
			waitTimer += Time.deltaTime;
			if(waitTimer >= this.LimitTime){
				waitTimer = this.LimitTime;

				Move += MovePow*Time.deltaTime;
				// MovePow is the public field itself, so its changed value carries over to later
				// bounces and restarts. At the top the y offset is MoveLimit*Moverate, which is
				// 3.5*1.5 = 5.25 with the defaults.
				MovePow *= MovePowRate;
				
				if(MovePow > MovePowLimit){
					MovePow = MovePowLimit;
				}
				
				if(Move > MoveLimit){
					Move = MoveLimit;
					MovePow = -MovePow;
				}
				else if(Move < 0){
					Move = 0;
					MovePow = MoveLimit;

					//上に待機
					waitTimer = 0f;
				}
				
				//Posを更新
				m_IconsRectT.anchoredPosition3D = new Vector3(m_IconsDefault.x, m_IconsDefault.y+(Move*Moverate), m_IconsDefault.z);
			}
			yield return null;
		}
		IconMoveFinalize ();
	}
	
	public void IconMoveFinalize(){
		// Calling this stops the loop. Move() sets isAnimation again and restarts the coroutine.
		isAnimation = false;
		StopCoroutine ("IconMove");
	}

	public void Move(){
		isAnimation = true;
		IconMoveInit();
	}
}
