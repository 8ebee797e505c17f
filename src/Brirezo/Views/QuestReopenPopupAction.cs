/*
 * Runs the popup shown for an unfinished quest, offering to restart it or stop. On load it keeps
 * the passed quest info, and when large bosses are released it asks the server whether the user is
 * a challenger and swaps the displayed text. Yes builds a battle-start dictionary from the stored
 * quest and moves to BattleBootstrapAction with restart set. No either finishes the quest on the
 * server and moves to the result screen (for challengers) or gives up and returns to MypageAction.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Commands;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Views
{
	public class QuestReopenPopupAction : Action<QuestReopenPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary questInfo;

			public Args(JsonDictionary questInfo)
			{
				this.questInfo = questInfo;
			}
		}

		#region Fields

		Args m_args;
		/// <summary>
		/// Stays false unless the large-boss check ran and the server answered true; it selects the
		/// No path.
		/// </summary>
		bool m_isChallenger;
		UserStatus m_status;

		#endregion // Fields

		#region State Implementations

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			m_status = engine.user.status;

			if (m_status.isLARGE_BOSS_RELEASE())
			{
				var response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Brirezo.Commands.Quest.IsChallenger(), response);
				m_isChallenger = (bool)response.result;

				if (m_isChallenger)
				{
					view.battleText.SetActive(false);
					view.bossText.SetActive(true);
				}
			}

		}

		void OnViewAdd()
		{
			view.yesButton.onClick.AddListener(()=>{OnClickYesButton();});
			view.noButton.onClick.AddListener(()=>{OnClickNoButton();});
		}

		#endregion // State Implementations
		
		#region Private Methods

		void OnClickYesButton()
		{
			// Disabled first so repeated taps do not dispatch the battle move again.
			view.yesButton.interactable = false;

			JsonDictionary questInfo = (JsonDictionary)m_args.questInfo["quest"];

			int stageId = 0;
			int chapter_id = 0;

			// The chapter slot depends on quest kind: a labyrinth uses stage 1 with labyrinth_id,
			// a special quest uses special_quest_id, a card quest uses card_id, and anything else
			// uses chapter_id; all but the labyrinth read stage_id.
			if(questInfo.ContainsKey("labyrinth_id"))
			{
				{
					stageId = 1;
					chapter_id = (int)questInfo["labyrinth_id"];
				}
			}
			else if(questInfo.ContainsKey("special_quest_id"))
			{
				{
					stageId = (int)questInfo["stage_id"];
					chapter_id = (int)questInfo["special_quest_id"];
				}
			}
			else
			{
				if(questInfo.ContainsKey("card_id"))
				{
					stageId = (int)questInfo["stage_id"];
					chapter_id = (int)questInfo["card_id"];

				}
				else
				{
					stageId = (int)questInfo["stage_id"];
					chapter_id = (int)questInfo["chapter_id"];
				}
			}

			// Parsing an empty object yields a writable JsonDictionary to fill.
			JsonDictionary dic = (JsonDictionary)Or.Serialization.Json.Deserialize("{}");

			dic.AddObject("quest_kind", null);								//無効	クエストタイプ（連続攻略の場合に使用
			dic.AddObject("chapter_id", chapter_id);
			dic.AddObject("stage_id", stageId);								//MAINクエストの場合はstage_idを入れる
			dic.AddObject("deck_index", m_args.questInfo["deck"]["deck_index"]);	//選択したデッキ
			dic.AddObject("quest_name", questInfo["quest_name"]);
			dic.AddObject("deck",m_args.questInfo["deck"]);						//デッキ情報
			dic.AddObject("restart", (true));							//最初からやりなおすか
			dic.AddObject("assumed_resource", m_args.questInfo.ContainsKey("need_resource") ? m_args.questInfo["need_resource"] : null);	//使用したフード数

			// A missing is_cut_resource key counts as false.
			dic.AddObject("is_cut_resource", m_args.questInfo.ContainsKey("is_cut_resource") && (bool)m_args.questInfo["is_cut_resource"]);

			if (questInfo.ContainsKey("rule"))
			{
				dic["rule"] = questInfo["rule"];
			}

			engine.dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(dic));
		}
		
		void OnClickNoButton()
		{
			view.noButton.interactable = false;

			if(m_isChallenger){
				// Stopping by name before starting keeps at most one finish coroutine running.
				StopCoroutine("Nobutton");
				StartCoroutine("Nobutton");
			}else{
				engine.rpc.Call(Brirezo.Commands.Quest.GiveUp(), OnRpcQuestGiveUp);
			}
		}

		IEnumerator Nobutton(){
			view.yesButton.interactable = false;
			var result = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Quest.Finish(), result);

			var dic = (JsonDictionary)result.result;
			finish(dic);
		}

		void finish(JsonDictionary dic){

			StopCoroutine("Nobutton");

			// バトル前のデータを受け取る.
			var questInfo = new QuestInfo((JsonDictionary)m_args.questInfo["quest"]);

			// The result screen receives the pre-battle quest info, the server's finish response,
			// an empty string and 0.
			dispatcher.MoveAction<BattleResultAction>(new BattleResultAction.Args(questInfo, dic, string.Empty, 0));
		}
		
		void OnRpcQuestGiveUp(JsonObject result)
		{
			dispatcher.MoveAction<MypageAction>();
		}

		#endregion // Private Methods
	}
}
