/*
 * Shows a remaining time as whole minutes, with one instantiated digit image per decimal place
 * under numberRoot. Reset floors seconds to minutes, destroys the previous digit objects, creates
 * new ones and picks each digit's sprite by its value. numberSprite must therefore hold the ten
 * digit sprites in order from 0 to 9.
 */
using UnityEngine;
using Or.Serialization;
using UnityEngine.UI;

/// <summary>
/// クエストの残り時間カウンター
/// </summary>
public class Event17022401_LimitTimeCounter : MonoBehaviour {
	public GameObject NumberObj;

	public Transform numberRoot;
	private GameObject[] NumberObjs;
	private Image[] numberImages;
	public Sprite[] numberSprite;

	public void Reset(int _sec)
	{
		int _min = secToMin (_sec);
		setnumbers(_min);
	}
	/// <summary>
	/// Non-positive input gives 0; otherwise integer division floors, so 119 s gives 1 and 120 s
	/// gives 2.
	/// </summary>
	private int secToMin(int _sec)
	{
		if (_sec <= 0)
		{
			return 0;
		}
		int min = _sec / 60;
		return min;
	}
	private void setnumbers(int _min)
	{
		// Earlier digits are destroyed first, so each Reset leaves exactly the objects for the new
		// value.
		if (NumberObjs != null) 
		{
			for (int i = 0; i < NumberObjs.Length; i++) 
			{
				Destroy (NumberObjs [i].gameObject);
			}
			NumberObjs = null;
			numberImages= null;
		}
		if (_min >= 10) 
		{
			// Digit count from the base-10 logarithm: 12 gives floor(1.08) + 1 = 2, and 105 gives
			// 3.
			int numbersLog = Mathf.FloorToInt (Mathf.Log10 (_min)) + 1;
			NumberObjs = new GameObject[numbersLog];
			numberImages= new Image[numbersLog];
			// Index 0 holds the units digit; creating from the top index down parents the most
			// significant digit first.
			for (int i = numbersLog-1; i >= 0; i--) 
			{
				NumberObjs[i] = Instantiate (NumberObj);
				NumberObjs[i].transform.SetParent (this.numberRoot);
				numberImages [i] = NumberObjs[i].GetComponent<Image>();
				NumberObjs [i].name = i.ToString();
			}
		}
		else {
			NumberObjs = new GameObject[1];
			numberImages= new Image[1];
			NumberObjs [0] = Instantiate (NumberObj);
			NumberObjs[0].transform.SetParent (this.numberRoot);
			numberImages [0] = NumberObjs [0].GetComponent<Image>();
			NumberObjs [0].name = "0";
		}
		this.setItemsVal (_min);
	}
	private void setItemsVal(int _min)
	{
		for (int i = 0; i < numberImages.Length;i++) 
		{
			numberImages[i].gameObject.SetActive (false);
		}
		// Zero minutes still shows one digit, using sprite 0.
		if (_min < 1) 
		{
			numberImages [0].gameObject.SetActive (true);
			numberImages [0].sprite = numberSprite [0];
		}
		if (_min >= 1 && _min < 10) 
		{
			numberImages [0].gameObject.SetActive (true);
			numberImages [0].sprite = numberSprite [_min];
		} 
		else if (_min >= 10) 
		{
			// loopPow is the place value of index i. For 105 the digits are 5, 0 and 1 at indexes
			// 0, 1 and 2, and every place is shown because 105 is at least 100.
			int loopPow = 1;
			for (int i = 0; i < numberImages.Length;i++) 
			{
				if(_min >= loopPow)
				{
					numberImages[i].gameObject.SetActive (true);
					numberImages[i].sprite = numberSprite[Mathf.FloorToInt(_min/loopPow) % 10];
				}
				loopPow = loopPow * 10;
			}
		}
	}
	public void timeCountersetActive(bool _isActive)
	{
		this.numberRoot.gameObject.SetActive (_isActive);
	}
}
