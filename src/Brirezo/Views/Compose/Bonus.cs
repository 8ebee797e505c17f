/*
 * Shows one bonus label and "up" animation for each newly gained extension level of a card.
 * Initialize first hides every slot. It then finds the new indexes as the card's extension_count
 * minus the diff's. Each new slot is shown and its text filled from the matching collection entry,
 * with full-width characters turned into ASCII ones. The slot's animation starts the first time
 * its player is used.
 */
using UnityEngine;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views.Compose {
	public class Bonus : MonoBehaviour {
		public UnityEngine.UI.Text[] bonusText;
		public GameObject[] bonus;
		public Or.UI.LWFPlayer[] players;

		/// <summary>
		/// Expects bonus and players to be at least as long as bonusText, and card's
		/// extension_count to stay within those arrays and the collection.
		/// </summary>
		public void Initialize(JsonCollection collection, JsonDictionary card, JsonDictionary diff) {
			for (int i = 0; i < this.bonusText.Length; i++) {
				this.bonus[i].SetActive(false);
				this.players[i].gameObject.SetActive(false);
			}
			
			string str = string.Empty;

			// First newly gained index. Example: card extension_count 3 and diff extension_count 2
			// give s = 1, so slots 1 and 2 are shown; a diff of 0 leaves every slot hidden.
			int s = (int)card["extension_count"] - (int)diff["extension_count"];

			for (int i = s; i < (int)card["extension_count"]; i++) {
				this.bonus[i].SetActive(true);
				this.players[i].gameObject.SetActive(true);
				str = string.Empty;

				int len = collection[i].ToString().Length;


				// Converts one character at a time, so "＋１" becomes "+1".
				for(int j = 0 ; j < len ; j++)
				{
					string c = string.Empty;
					c = collection[i].ToString().Substring( j , 1 ) ;
					str += bonusStrReplace( c ) ;

			    }

	
				
				this.bonusText[i].text = str;

				//文字アニメーション追加
				if (this.players[i].currentMovie == null) {
					string resourcePath = "lwf/sp_compose_bonus.lwfdata/sp_compose_bonus";

					this.players[i].Load(resourcePath);
					LWF.Movie hoge = this.players[i].AttachMovie("upMC", null);
					hoge.GotoAndPlay(1);
				}
			}
		}

		/// <summary>
		/// Returns the ASCII form of a single full-width plus, space, digit or upper-case letter;
		/// any other string comes back unchanged.
		/// </summary>
		string bonusStrReplace(string _s) 
		{
			string str = _s;

			if( str == "＋" ) str = "+";
			
			else if( str == "　" ) str = " ";
			
			else if( str == "０" ) str = "0";
			else if( str == "１" ) str = "1";
			else if( str == "２" ) str = "2";
			else if( str == "３" ) str = "3";
			else if( str == "４" ) str = "4";
			else if( str == "５" ) str = "5";
			else if( str == "６" ) str = "6";
			else if( str == "７" ) str = "7";
			else if( str == "８" ) str = "8";
			else if( str == "９" ) str = "9";
			
			else if( str == "Ａ" ) str = "A";
			else if( str == "Ｂ" ) str = "B";
			else if( str == "Ｃ" ) str = "C";
			else if( str == "Ｄ" ) str = "D";
			else if( str == "Ｅ" ) str = "E";
			else if( str == "Ｆ" ) str = "F";
			else if( str == "Ｇ" ) str = "G";
			else if( str == "Ｈ" ) str = "H";
			else if( str == "Ｉ" ) str = "I";
			else if( str == "Ｊ" ) str = "J";
			else if( str == "Ｋ" ) str = "K";
			else if( str == "Ｌ" ) str = "L";
			else if( str == "Ｍ" ) str = "M";
			else if( str == "Ｎ" ) str = "N";
			else if( str == "Ｏ" ) str = "O";
			else if( str == "Ｐ" ) str = "P";
			else if( str == "Ｑ" ) str = "Q";
			else if( str == "Ｒ" ) str = "R";
			else if( str == "Ｓ" ) str = "S";
			else if( str == "Ｔ" ) str = "T";
			else if( str == "Ｕ" ) str = "U";
			else if( str == "Ｖ" ) str = "V";
			else if( str == "Ｗ" ) str = "W";
			else if( str == "Ｘ" ) str = "X";
			else if( str == "Ｙ" ) str = "Y";
			else if( str == "Ｚ" ) str = "Z";

			return str;
		}
	}
}
