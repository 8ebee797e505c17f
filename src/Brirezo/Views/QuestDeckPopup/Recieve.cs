/*
 * Sets up the cost window and start controls for a selected stage. Initialize shows either the
 * money cost or the food cost, and picks the character-story or the normal button/animation pair
 * by quest kind. It then shows the cost elements on every call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Components;
using UnityEngine.UI;
using Or.Serialization;
using Or.UI;

namespace Brirezo.Views.QuestDeckPopup
{
	
	public class Recieve : MonoBehaviour {
        public Image costIcon;
        public Text costCount;
        public Sprite foodSprite;
        public Sprite coinSprite;
        public Button charaStoryButton;
        public Button questButton;
        public LWFPlayer normalPlayer;
        public LWFPlayer charaPlayer;
        public GameObject costWindow;


		public void Initialize(string questKind, JsonDictionary selectStageInfo)
		{
			// Money takes precedence: with money 0 and food 10 the window shows 10 with the food
			// sprite, and with both at 0 the text and sprite keep their previous values.
			if(	(int)selectStageInfo["need_resource"]["money"] != 0	) {
				costCount.text	= selectStageInfo["need_resource"]["money"].ToString();
        		costIcon.sprite	= coinSprite;
			}
			else if((int)selectStageInfo["need_resource"]["food"] != 0)
			{
        		costCount.text	= selectStageInfo["need_resource"]["food"].ToString();
        		costIcon.sprite	= foodSprite;
			}

			// Only the exact kind character_story selects the character-story pair; any other kind
			// gets the normal pair.
			if( questKind == "character_story" )	{
				this.charaStoryButton.gameObject.SetActive( true );
				this.charaPlayer.gameObject.SetActive( true );
				this.questButton.gameObject.SetActive( false );
				this.normalPlayer.gameObject.SetActive( false );
			}
			else	{
				this.charaStoryButton.gameObject.SetActive( false );
				this.charaPlayer.gameObject.SetActive( false );
				this.questButton.gameObject.SetActive( true );
				this.normalPlayer.gameObject.SetActive( true );
			}
			
			costCount.gameObject.SetActive( true );
			costIcon.gameObject.SetActive( true );
			costWindow.SetActive( true );
		}
        
        
	}
}
