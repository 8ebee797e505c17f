/*
 * Shows a map point's character icon with its LWF frame, room plate and "new" badges, and can make
 * the icon hop. Init must run before CharaIconInit and CharaJumping, because it stores the card id
 * used to load the icon sprite and caches the RectTransform and resting height that the hop
 * animation moves. CharaJumping restarts the CharaIconJumping coroutine. CharaIconJumpingChecker
 * waits random intervals before triggering a hop.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Helpers;
public class charaIcon : MonoBehaviour {

	public GameObject CharaIcons;

	RectTransform m_CharaIconsRectT;
	float m_CharaIconsDefaultY;

	public GameObject CharaNew;
	public GameObject Plate;
	public GameObject PlateName;
	public Sprite[] PlateImages;
	public Sprite[] PlateNameImages;

	public GameObject RoomNew;

	public Or.UI.LWFPX lwfpx;  //キャラアイコンと枠

	public spriteLazyLoader lazyLoader;

	public SpriteRenderer roomNameImage;

	int m_roomId;
	int m_cardId;

	public enum IconFrameStatus{
		LIGHT_ON,
		LIGHT_OFF,
		LIGHT_ON_NEW,
		LIGHT_OFF_NEW,
	}
	
	//キャラアイコンの初期化
	public void CharaIconInit(bool isEnable,bool isMessageNew = false, bool isRoomNew = false)
	{
		// The clip name is set before lwfpx.Init is called, and the icon sprite loads only if a
		// positive card id was stored.
		if(isEnable){
			CharaIcons.SetActive(true);
			loadCharaIcon();
			if(isMessageNew){
				lwfpx.setMovieClipName("MC_icon_off_new");
			}else{
				lwfpx.setMovieClipName("MC_icon_off");
			}
			lwfpx.Init();
			// With isRoomNew set, CharaNew shows while enabled and RoomNew shows while disabled;
			// the other badge keeps whatever state it already had.
			if(isRoomNew){
				CharaNew.SetActive(true);
			}else{
				CharaNew.SetActive(false);
				RoomNew.SetActive(false);
			}
		}else{
			CharaIcons.SetActive(false);
			if(isRoomNew){
				RoomNew.SetActive(true);
			}else{
				CharaNew.SetActive(false);
				RoomNew.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The enum's position is passed as the clip index, from LIGHT_ON = 0 to LIGHT_OFF_NEW = 3.
	/// </summary>
	public void ChangeCharaIconFrame(IconFrameStatus _MCIndex)
	{
		lwfpx.ChangeMC((int)_MCIndex);
	}

	/// <summary>
	/// PlateImages is read at 0 for disabled, 1 for enabled and off, and 2 for enabled and on;
	/// PlateNameImages is indexed by roomID directly.
	/// </summary>
	public void setPlate(bool isEnable,bool isOn,int roomID)
	{
		Plate.SetActive (true);
		if (!isEnable) {
			Plate.GetComponent<SpriteRenderer> ().sprite = PlateImages[0];
			PlateName.SetActive (false);
		} else {
			if (isOn) {
				Plate.GetComponent<SpriteRenderer> ().sprite = PlateImages [2];
			} else {
				Plate.GetComponent<SpriteRenderer> ().sprite = PlateImages[1];
			}
			PlateName.SetActive (true);
			PlateName.GetComponent<SpriteRenderer> ().sprite = PlateNameImages [roomID];
		}
	}

	/// <summary>
	/// The resting Y is read once here, so every hop returns to this height.
	/// </summary>
	public void Init( int _roomId, int _cardId) {

		setRoomID (_roomId);
		setCardID (_cardId);

		m_CharaIconsRectT = CharaIcons.GetComponentInChildren<RectTransform> ();
		m_CharaIconsDefaultY = m_CharaIconsRectT.anchoredPosition3D.y;
	}
	void loadCharaIcon()
	{
		if(m_cardId > 0)
		{
			lazyLoader.Load(ImageHelper.GetCharaIconPath(m_cardId), -1f, false);
		}
	}
	void setRoomID( int _id )
	{
		m_roomId = _id;
		// A negative room id is stored as 0.
		if (m_roomId < 0)
			m_roomId = 0;
	}
	void setCardID( int _id )
	{
		m_cardId = _id;
	}

	/// <summary>
	/// Once the timer reaches 5.5 s plus a random 0–2 s offset fixed for this run, a draw from
	/// 0–999 of 800 or more (about a 20% chance) ends the loop and starts a hop; any lower draw
	/// resets the timer.
	/// </summary>
	IEnumerator CharaIconJumpingChecker(){
		
		bool isChecker = true;
		float timer = 0f;
		int checkVal = 0;
		float addTime = Random.Range (0f, 2f);

		while (isChecker) {
			
			if (timer >= 5.5f + addTime) {

				checkVal = Random.Range (0, 1000);
				if (checkVal >= 800) {
					timer = 0f;
					isChecker = false;
				} else {
					timer = 0f;
				}
			}
			timer += Time.deltaTime;
			yield return null;
		}

		CharaIconJumpingInit ();

		yield break;
	}

	/// <summary>
	/// Stopping by name before starting restarts a hop that is already running instead of running
	/// two at once.
	/// </summary>
	void CharaIconJumpingInit(){
		StopCoroutine("CharaIconJumping");
		StartCoroutine ("CharaIconJumping");
	}

	IEnumerator CharaIconJumping(){
		bool isAnimation = true;
		float jump = 0f;
		float jumpPow = 10f;
		float jumpPowLimit = 80f;

		float jumprate = 1.5f;
		while (isAnimation) {

			// Speed grows by 1.75× each frame and is capped at 80 only while rising; at a height
			// of 10 it reverses, and the offset is jump × 1.5, so the peak is 15 units above rest.
			jump += jumpPow*Time.deltaTime;
			jumpPow *= 1.75f;
			if (jumpPow > jumpPowLimit) {
				jumpPow = jumpPowLimit;
			}
			if (jump > 10f) {
				jump = 10f;
				jumpPow = - jumpPow;
			} else if ( jump < 0f) {
				jump = 0f;
				jumpPow = 10f;
				isAnimation = false;
			}
			m_CharaIconsRectT.anchoredPosition3D = new Vector3( 0, m_CharaIconsDefaultY + jump*jumprate, 0 );
			yield return null;
		}

		CharaIconJumpingFinalize();
		yield break;
	}

	void CharaIconJumpingFinalize()
	{
		StopCoroutine("CharaIconJumping");
	}

	public void CharaJumping()
	{
		CharaIconJumpingInit ();
	}
}
