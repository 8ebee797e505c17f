using UnityEngine;
using UnityEngine.UI;

public class MypageAlertBaloon : MonoBehaviour
{
	/// <summary>
	/// バルーン表示するテキスト
	/// </summary>
	[SerializeField]
	Text messagetext;

	[SerializeField]
	GameObject[] bgImages;

	/// <summary>
	/// テキストデータのセット(変更)
	/// </summary>
	/// <param name="_s">S.</param>
	public void settext(string _s)
	{
		if(null != messagetext)
		{
			messagetext.text = _s;
		}
	}

	/// <summary>
	/// バルーンのデザインのセット(変更)
	/// </summary>
	/// <param name="_type">Type.</param>
	public void setBG(int _type=1)
	{
		// Hide every background first, so exactly one is visible afterwards.
		foreach(GameObject _bg in bgImages)
		{
			_bg.SetActive(false);
		}
		// _type indexes bgImages directly and is not range checked; notice types 1 and 2 need at
		// least three entries.
		bgImages[_type].SetActive(true);
	}

}
