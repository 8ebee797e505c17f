/*
 * Fills one character cell from a JSON dictionary: the honor code, the name, the icon loaded by
 * card_id, and an employee-number label padded to three digits. Clicking the cell's Button raises
 * ClickCharaButtonEvent with this cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Helpers;

namespace Brirezo.Views.Scenario
{
	public class Character : MonoBehaviour
	{
        public ImageLazyLoader charaIcon;
		public Text charaName;
		public Text honorCode;
		public Text charaNumber;

		public JsonDictionary charaInfo { get; private set; }

        /* events */
        public event System.Action<Character> ClickCharaButtonEvent;

		public void SetCharacterInfo(JsonDictionary info)
		{
			charaInfo = info;

            // An empty honor code leaves the label's text and active state as they were.
            if(!string.IsNullOrEmpty((string)charaInfo["honor_code"]))
            {
                honorCode.text = (string)charaInfo["honor_code"];
                honorCode.gameObject.SetActive(true);
            }
            charaName.text = (string)charaInfo["card_name"];
            charaIcon.Load(ImageHelper.GetCharaIconPath((int)charaInfo["card_id"]));

            // 社員番号
            string cardNo;
            // The label prefix depends on honor_code: a missing key or a non-empty code gives the
            // EX prefix, and an empty code gives the plain one.
            if (charaInfo.ContainsKey ("honor_code")) {
                cardNo = string.IsNullOrEmpty((string)charaInfo["honor_code"]) ? "社員番号" : "社員番号EX";
            }
            else {
                cardNo = "社員番号EX";
            }
            // Numbers 1 to 99 are padded to three digits: 7 becomes 007 and 42 becomes 042; 100
            // and above, and values below 1, are used as they are.
            if ((int)charaInfo["card_no"] >= 1 && (int)charaInfo["card_no"] < 10)
            {
				charaNumber.text = cardNo + "00" + (string)charaInfo["card_no"];
            }
            else if ((int)charaInfo["card_no"] >= 10 && (int)charaInfo["card_no"] < 100)
            {
                charaNumber.text = cardNo + "0" + (string)charaInfo["card_no"];
            }
            else
            {
				charaNumber.text = cardNo + (string)charaInfo["card_no"];
            }

            /* キャラクリック時にキャラ詳細popをだす */
            this.gameObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
                this.ClickCharaButtonEvent(this);
            });
		}
	}
}
