/*
 * Builds the character promotion panel from a JSON record holding current and next level data,
 * plus the user's status. SetCharaUpInfo picks the platform-specific button and magic text through
 * the selector, reads the levels, research id and magic cost, and blocks execution at max level.
 * CreateButton then rebuilds one level marker per level and raises onCreateComplete.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components.iOS;

namespace Brirezo.Views.Territory {
	public class CharaUp : MonoBehaviour {

		//キャラ昇格ボタン
		public GameObject[] button;

		//キャラ昇格ボタンのプレファブ
		public GameObject charaUpButtonPrefab;

		//キャラ昇格ボタンを格納する場所
		public RectTransform content;

		//キャラのカウント
		public Text charaCount;

		//魔力カウントテキスト
		public Text magicCount;

		//キャラ昇格実行ボタン
		public Button entryCharaUpButton;

		//iOS魔力カウントテキスト（iOS版）
		public Text magicCount_ios;

		//キャラ昇格実行ボタン（iOS版）
		public Button entryCharaUpButton_ios;

		//android魔力カウントテキスト
		public Text magicCount_google;

		//キャラ昇格実行ボタン（Android版）
		public Button entryCharaUpButton_google;

		//昇格条件で使う
		public int researchId { get; private set;}

		public iOSMagicObjectSelector selector;

		public void SetCharaUpInfo(Or.Serialization.JsonDictionary charaInfo, UserStatus status){
            selector.setActiveButton(this.entryCharaUpButton, this.entryCharaUpButton_ios, entryCharaUpButton_google);
			selector.setInteractable(true);

			// Either entry may be null: with no current entry the level is 0 and the limits come
			// from next, and with no next entry the magic cost stays 0.
			Or.Serialization.JsonDictionary current = (Or.Serialization.JsonDictionary)charaInfo["current"];
			Or.Serialization.JsonDictionary next = (Or.Serialization.JsonDictionary)charaInfo["next"];
			int currentLevel = 1;//現在のキャラレベル
			int maxlevel = 30;//最大へいベル
			int magic = 0;
			if (current != null) {
				currentLevel = (int)current["level"];
				maxlevel = (int)current["max_level"];
				researchId = (int)current["research_id"];
			}else{
				currentLevel = 0;
				maxlevel = (int)next["max_level"];
				researchId = (int)next["research_id"];
			}

			if (next != null) {
				magic = (int)next["need_magic"];
			}

			// At max level the execute button is made non-interactable; otherwise it is
			// re-enabled, which undoes an earlier max state.
			if (currentLevel == maxlevel) {
                selector.setInteractable(false);
			} else {
				selector.setInteractable(true);
			}

			charaCount.text = status.cardCount.ToString() + "/" + status.maxCardCount.ToString();
            selector.setMagicCountText(magicCount, magicCount_ios, magicCount_google, "×" + magic);
			CreateButton(currentLevel, maxlevel);
		}

		private void CreateButton(int currentLevel, int maxlevel){
			// Destroy is deferred to the end of the frame, so childCount stays fixed during the
			// loop and every old marker is removed.
			if (this.content.childCount > 0) {
				for (int i = 0; i < this.content.childCount; i++) {
					Destroy (this.content.GetChild(i).gameObject);
				}
			}

			//キャラ昇格ボタンを作成
			button = new GameObject[maxlevel];
			//alert Dialogの大きさ変更
			this.content.sizeDelta = new Vector2(500.0f, (charaUpButtonPrefab.GetComponent<LayoutElement>().minHeight + 8.0f) * (maxlevel / 5));
			for (int i = 0;i < maxlevel;i++) {
				button[i] = Instantiate(charaUpButtonPrefab);
				button[i].transform.SetParent(this.content);

				//最大レベルまで現在のレベルが行ってなかったらnotMulberry_level1を表示する
				if (currentLevel > i) {
					button[i].GetComponent<Image>().sprite = button[i].GetComponent<UpperLimitReleaseButton>().onSprite;
				} else {
					button[i].GetComponent<Image>().sprite = button[i].GetComponent<UpperLimitReleaseButton>().offSprite;
				}
			}

			if(onCreateComplete != null) {
				onCreateComplete();
			}
		}

		public OnCreateComplete onCreateComplete;

		public delegate void OnCreateComplete();
	}
}
