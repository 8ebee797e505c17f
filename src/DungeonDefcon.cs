/*
 * Toggles a warning display made of an image panel and an LWF animation panel. setDefcon shows or
 * hides both, initialises the animation once, and restarts it only on a change from off to on. The
 * image pulse coroutine reads the imagePanelActive flag that setDefcon sets and ends after a frame
 * where it is false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Services;
using Or.UI;

public class DungeonDefcon : MonoBehaviour {

	[SerializeField] UnityEngine.UI.Image DefconImagePanel;
	[SerializeField] LWFPX DefconLWFPanel;

	private bool isLwfInit = false;
	private bool m_isEffectActive = false;

	public void setDefcon( bool _enable )
	{
		if(null != DefconImagePanel){
			DefconImagePanel.gameObject.SetActive (_enable);
			imagePanelActive = _enable;
		}

		if(null != DefconLWFPanel){
			if(isLwfInit == false)
			{
				DefconLWFPanel.Init ();
				isLwfInit = true;
			}

			if(_enable == true)
			{
				// m_isEffectActive holds the last requested state, so repeated enable calls do not
				// restart an animation that is already playing.
				if( m_isEffectActive == false )
				{
					DefconLWFPanel.gameObject.SetActive (true);
					DefconLWFPanel.Play (string.Empty);
					DefconLWFPanel.GoToAndPlay (1);
				}
			}
			else
			{
				DefconLWFPanel.gameObject.SetActive (false);
			}

			m_isEffectActive = _enable;
		}
	}

	private bool imagePanelActive = false;


	private bool isImageAnimation = false;
	private float g_color = 1.0f;

	private bool isUp = false;

	IEnumerator DefconImageAnimation()
	{

		if(isImageAnimation == false){
			DefconImagePanel.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		}

		isImageAnimation = true;

		while(isImageAnimation == true){

			// Clearing the flag lets the current frame finish before the loop condition ends the
			// coroutine.
			if(imagePanelActive == false){
				isImageAnimation = false;
			}

			// Green rises 0.03 per frame to 1.0, holds for half a second, then falls 0.01 per
			// frame to 0.4: about 20 frames up and 60 frames down.
			if(isUp == true){
				g_color += 0.03f;
				if(g_color >= 1.0f){
					g_color = 1.0f;
					yield return new WaitForSeconds(0.5f);
					isUp = false;
				}
			}else{
				g_color -= 0.01f;
				if(g_color < 0.4f){
					g_color = 0.4f;
					isUp = true;
				}
			}

			DefconImagePanel.color = new Color (1.0f, g_color, 1.0f, 1.0f);
			yield return null;
		}
	}
}
