/*
 * Holds a large boss title sprite, a kind string and two text references, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
public class LargeBossItem : MonoBehaviour 
{
	public Sprite largeBoss_oparation_title;	//	LargeBossのタイトルSprite
	public string largeBoss_title;	//	LargeBossの種類の文字列
	public Text largeBoss_Oparation_text;
	public Text largeBoss_BossOparation_text;
	
}
