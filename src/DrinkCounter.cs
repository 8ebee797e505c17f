/*
 * Draws a whole number as a row of digit sprites. Each call to setnumbers clamps the value to
 * 0..999999999, destroys the previous digit objects, clones NumberObj under numberRoot once per
 * digit slot, and then assigns sprites. Slot 0 holds the units digit, and numberSprite must hold
 * the sprites for digits 0 to 9 in order.
 */
using UnityEngine;
using Brirezo.Services;
using Brirezo.Components.UI;

public class DrinkCounter : MonoBehaviour {

	public GameObject NumberObj;
	public Transform numberRoot;
	public GameObject[] NumberObjs;
	private Image[] numberImages;
	public Sprite[] numberSprite;

	//負の値は表示できてない
	public void setnumbers (long _val){
		if(_val>=999999999){
			_val=999999999;
		}

		if(_val<=0){
			_val=0;
		}

		if(NumberObjs!=null){
			for(int i=0;i<NumberObjs.Length;i++){
				Destroy(NumberObjs[i].gameObject);
			}

			NumberObjs=null;
			numberImages=null;
		}
		if(_val>=10){
			// Slot count is ceil(log10) plus one: 10 gives 2 and 500 gives 4; the extra slot stays
			// hidden because its place value exceeds the number.
			int i=Mathf.CeilToInt(Mathf.Log10(_val))+1;

			NumberObjs=new GameObject[i];
			numberImages=new Image[i];
			for(int j=i-1;j>=0;j--){
				NumberObjs[j]=Instantiate(NumberObj) as GameObject;
				NumberObjs [j].transform.SetParent (numberRoot);
				numberImages[j]=NumberObjs[j].GetComponent<Image>();
				NumberObjs[j].name=j.ToString();
			}
		}
		else{
			NumberObjs=new GameObject[1];
			numberImages=new Image[1];
			NumberObjs [0] = Instantiate (NumberObj) as GameObject;
			NumberObjs [0].transform.SetParent (numberRoot);
			numberImages[0]=NumberObjs[0].GetComponent<Image>();
			NumberObjs [0].name=0.ToString();
		}

		setItemsVal (_val);
	}

	void setItemsVal(long _val){
		var _valStr=string.Empty;
		for(int i=0;i<numberImages.Length;i++){
			numberImages [i].gameObject.SetActive (false);
		}

		// Values below 1 can only be 0 after the clamp, so a single zero is shown.
		if(_val<1){
			numberImages[0].gameObject.SetActive(true);
			numberImages [0].sprite = numberSprite [0];
		}

		if(_val>=1&&_val<10){
			numberImages[0].gameObject.SetActive(true);
			numberImages [0].sprite = numberSprite [_val];

		}
		else if(_val>=10){
			var deck=1;

			for(int i=0;i<numberImages.Length;i++){
				if(_val>=deck){
					numberImages[i].gameObject.SetActive(true);
					// Extracts one digit, e.g. 305 with deck 10 gives 30 mod 10, which is 0, so
					// inner zeros are drawn while leading slots above the number stay hidden.
					var tempInt=Mathf.FloorToInt(_val/deck%10);
					_valStr+=tempInt.ToString();
					numberImages [i].sprite = numberSprite [tempInt];
				}

				deck*=10;
			}
		}
	}
}
