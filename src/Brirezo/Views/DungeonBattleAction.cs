/*
 * Runs one dungeon battle screen. OnViewLoad reads the battle JSON, loads the background and
 * effect bundles, queues unit and skill resources, fetches player-skill slots and the deck over
 * RPC, wires UI and engine events, then waits for every queued resource. OnViewAdd starts the
 * music and either restores a saved battle or plays a new one. Engine events flow into the
 * handlers: a won finish copies prize-box counts into the keep-box array and closes with a Result,
 * while a loss or give-up goes through chained popups that either retry over RPC or end with the
 * GiveUp RPC.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Brirezo.Battle;
using Brirezo.Commands;
using Brirezo.Components.Battle;
using Brirezo.Core;
using Brirezo.Dungeon;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UniLinq;
using UnityEngine;

namespace Brirezo.Views
{
	public class DungeonBattleAction : Action<DungeonBattleView>
	{
		/// <summary>
		/// Input taken from the view load event; isRestore makes battleJson be replayed through
		/// Restore instead of starting a new battle with Play.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly JsonDictionary battleJson;

			public readonly Models.Dungeon dungeon;

			public readonly SharedData sharedData;

			public readonly int[] keepboxes;

			public readonly int DeckIndex;

			public readonly bool isRestore;

			public Args( JsonDictionary _battleJson, Models.Dungeon _dungeon, SharedData _sharedData, int[] _keepboxes, int _DeckIndex, bool _isRestore = false ) : base()
			{
				battleJson = _battleJson;
				dungeon = _dungeon;
				sharedData = _sharedData;
				keepboxes = _keepboxes;
				DeckIndex = _DeckIndex;
				isRestore = _isRestore;
			}
		}

		/// <summary>
		/// Returned through RemoveSelf. A won battle carries the finish JSON with an empty
		/// resultParam; a give-up carries null JSON, "GiveUp" and the server's new_completed flag.
		/// </summary>
		public class Result : ActionResult
		{
			public JsonDictionary resultJson;
			public int[] keepboxes;
			public string resultParam = "";
			public bool new_completed;

			public Result( JsonDictionary _resultJson, int[] _keepboxes, string _result, bool _new_completed )
			{
				resultJson = _resultJson;
				keepboxes = _keepboxes;
				resultParam = _result;
				new_completed = _new_completed;
			}
		}

		/// <summary>
		/// Set only on the restore path; OnViewAdd calls Restore when this is non-null and Play
		/// otherwise.
		/// </summary>
		JsonDictionary m_restoreJson;
		DungeonBattleEngine m_battleEngine;
		BattleResourceLoader m_resources;

		Models.Dungeon m_dungeon;
		SharedData m_sharedData;

		int m_DeckIndex = 0;
		/// <summary>
		/// Same array instance as Args.keepboxes, so OnBattleFinish's writes to indices 0 to 3 are
		/// also visible through the caller's array; it needs at least four elements.
		/// </summary>
		int[] m_KeepBoxes;

		/// <summary>
		/// Track name passed to Bgm.Play in OnViewAdd; only the restore path assigns it.
		/// </summary>
		string bgm = "";
		string m_backGround = "";

		public DungeonBattleEngine battleEngine
		{
			get
			{
				// Searches the scene once and caches the result, so later reads skip
				// FindObjectOfType while the cached engine is still alive.
				return ( m_battleEngine != null ) ? m_battleEngine : ( m_battleEngine = FindObjectOfType<DungeonBattleEngine>() );
			}
		}

		public BattleResourceLoader resources
		{
			get
			{
				return ( m_resources != null ) ? m_resources : ( m_resources = FindObjectOfType<BattleResourceLoader>() );
			}
		}

		protected override IEnumerator OnViewLoad( ViewLoadEvent eventData )
		{
			Args arg = (Args) eventData.args;
			JsonDictionary json = arg.battleJson;

			// On restore, boss and door events get "battle2" and every other event type gets
			// "battle5".
			if( arg.isRestore )
			{
				m_restoreJson = json;
				bgm = "battle5";

				if( ( string ) json[ "event" ][ "event_type" ] == "boss" ||
				   ( string ) json[ "event" ][ "event_type" ] == "door" )
				{
					bgm = "battle2";
				}
				else
				{
					bgm = "battle5";
				}
			}
			m_dungeon = new Models.Dungeon( json );
			m_sharedData = arg.sharedData;
			m_DeckIndex = arg.DeckIndex;
			m_KeepBoxes = arg.keepboxes;
			m_backGround = ( string ) json[ "background" ];

			// wait load
			yield return StartCoroutine( loadBackGroundAsset() );
			yield return StartCoroutine( loadVisualEffectAsset() );

			// Each unit queues its idle resources under its own side; they load during the final
			// LoadWait.
			foreach( JsonDictionary unit in (JsonCollection)json[ "units" ] )
			{
				var u = new Unit( unit );
				resources.AddLoadUri( u, u.side, "idle" );
			}
			resources.AddLoadUri( "Shared/Skills/", false );
			resources.AddSkillDomain( "skill_all_43", false );
			resources.AddSkillDomain( "skill_all_other", false );

			var res = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait( Commands.PlayerSkill.GetQuestSlots(), res );
			JsonCollection psArray = (JsonCollection) res.result;
			view.playerSkillUI.Initialize( psArray );
			view.playerSkillUI.ClickPlayerSkillButtonEvent += OnClickPlayerSkillButton;
			view.playerSkillUI.OpendPlayerSkillListEvent += OnOpendPlayerSkillList;
			view.playerSkillUI.DecidePlayerSkillEvent += OnDecidePlayerSkill;
			view.playerSkillUI.CancelPlayerSkillEvent += OnCancelPlayerSkill;
			view.fastforwardButton.ChangeValueEvent += OnChangeFastforwardButton;
			// GetInt returns 0 when the key has never been saved, so fast mode starts off until
			// the player turns it on.
			int fastmode = PlayerPrefs.GetInt( "isDungeonBattleFastMode" );
			if( fastmode == 0 )
			{
				view.fastforwardButton.on = false;
			}
			else
			{
				view.fastforwardButton.on = true;
			}
			var temp_color = battleEngine.screenOverlay.image.color;
			// Keeps the overlay's RGB values and sets only alpha to 0, which makes the overlay
			// fully transparent.
			battleEngine.screenOverlay.image.color = new Color( temp_color.r, temp_color.g, temp_color.b, 0f );
			var res2 = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait( Commands.Deck.Get( m_DeckIndex ), res2 );

			var cards = (JsonCollection) res2.result[ "cards" ];
			var leader = (JsonDictionary) cards.Find( ( i ) => ( bool ) i[ "leader" ] );
			view.tacticsText.text = CardHelper.GetPolicy( leader );

			// Receives the dungeon from Args, not the m_dungeon that was rebuilt from the JSON
			// above.
			battleEngine.Initialize( json, arg.dungeon, arg.sharedData, m_KeepBoxes );
			resources.AddLoadUri( string.Format( "BattleBg/{0}/{0}.png", "battlefield" ), true );

			battleEngine.LoseEvent += OnLose;
			battleEngine.FinishEvent += OnBattleFinish;
			battleEngine.giveupButton.ClickEvent += OnClickGiveupButton;

			var cardIds = new List<int>();
			var cardBookCards = cards.Select( ( a ) => (JsonDictionary) a ).ToList();
			// Cards with no "card_id" key are skipped, so cardIds can be shorter than the deck.
			foreach( var card in cardBookCards )
			{
				if( card.ContainsKey( "card_id" ) )
				{
					cardIds.Add( (int) card[ "card_id" ] );
				}
			}

			// This request is not waited on; the engine's voices are set from the callback
			// whenever the response comes back.
			Container.Get<RpcService>().Call( CardBook.GetCardsVoices( cardIds.ToArray() ), ( JsonObject result ) =>
			{
				battleEngine.voices = result.dictionary;
			} );

			// Blocks the view load until everything queued through AddLoadUri and AddSkillDomain
			// has loaded.
			yield return resources.LoadWait();
		}

		/// <summary>
		/// Assigns the player-skill button flag only after Play or Restore has been called.
		/// </summary>
		private void OnViewAdd()
		{
			engine.sound.Bgm.Play( bgm );
			battleEngine.Activate();
			battleEngine.ChangeBackground( m_backGround );
			if( m_restoreJson != null )
			{
				battleEngine.Restore( m_restoreJson );
			}
			else
			{
				battleEngine.Play();
			}
			dispatcher.BroadcastEvent( "OnBattlePopupInit" );
			battleEngine.enablePlayerSkillButton = true;
		}

		public IEnumerator loadBackGroundAsset()
		{
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync( "BattleBg/" + m_backGround + "/" );
			req.Request();

			//Wait four request end
			while( !req.isDone )
			{
				yield return null;
			}
		}

		public IEnumerator loadVisualEffectAsset()
		{
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync( "LwfdatasVisualEffect/VisualEffects/" );
			req.Request();
			//Wait four request end
			while( !req.isDone )
			{
				yield return null;
			}
		}

		private void OnViewRemove()
		{
			// Fast-forward can leave timeScale at 1.5, so it is reset here before the view goes
			// away.
			Time.timeScale = 1f;
			resources.UnloadAllBattleVoices();
			engine.spriteCache.RemoveAll();
		}

		private void OnBattleFinish( JsonDictionary resultJson, System.Action onComplete = null )
		{
			// The engine is paused before the outcome is checked, so both branches start from a
			// stopped battle.
			battleEngine.Pause();
			if( resultJson == null )
			{
				Giveup();
				return;
			}
			// A missing "win" entry counts as a win. Only an explicit false, or a null result,
			// takes the give-up path.
			if( resultJson[ "win" ] != null )
			{
				if( !(bool) resultJson[ "win" ] )
				{
					Giveup();
					return;
				}
			}
			// Slot order is bronze, silver, gold, platinum. For example, counts of 3, 1, 0 and 0
			// give the array {3, 1, 0, 0}.
			m_KeepBoxes[ 0 ] = battleEngine.prizeBoxes.bronze;
			m_KeepBoxes[ 1 ] = battleEngine.prizeBoxes.silver;
			m_KeepBoxes[ 2 ] = battleEngine.prizeBoxes.gold;
			m_KeepBoxes[ 3 ] = battleEngine.prizeBoxes.platinum;

			RemoveSelf( new Result( resultJson, m_KeepBoxes, "", false ) );
		}

		/// <summary>
		/// Disables give-up, plays the lose effect once, then shows the lose popup. Retrying calls
		/// StartRound and passes its response back to the engine through onRetry.
		/// </summary>
		private void OnLose( System.Action<JsonObject> onRetry )
		{
			Debug.Log( "BattleAction::OnLose" );
			battleEngine.giveupButton.Disable();
			resources.LoadAndPlaySound( "_30730100" );
			view.loseEffect.PlayOnce( 1, ()=>
			{
				ShowLosePopup( () =>
				{
					engine.rpc.Call( Commands.Dungeon.StartRound(), ( JsonObject result ) =>
					{
						onRetry.Invoke( result );
					} );
				} );
			} );
		}

		/// <summary>
		/// Recovery swaps to the continue popup. Buy opens the shop and leaves this popup open.
		/// Give-up swaps to the give-up popup, and cancelling that reopens this one with the same
		/// onRetry.
		/// </summary>
		private void ShowLosePopup( System.Action onRetry )
		{
			dispatcher.AddPopupAction<BattleLosePopupAction>( null, ( Core.Action _ ) =>
			   {
				   BattleLosePopupAction action = dispatcher.GetAction<BattleLosePopupAction>();
				   action.RecoveryEvent += () =>
				   {
					   dispatcher.RemoveAction<BattleLosePopupAction>();
					   ShowContinuePopup( onRetry );
				   };
				   action.BuyEvent += () =>
				   {
					   Container.Get<MagicShopService>().ShowPopup();
				   };
				   action.GiveupEvent += () =>
				   {
					   dispatcher.RemoveAction<BattleLosePopupAction>();
					   ShowGiveupPopup( () =>
					   {
						   ShowLosePopup( onRetry );
					   } );
				   };
			   } );
		}

		private void ShowContinuePopup( System.Action callback )
		{
			dispatcher.AddPopupAction<BattleContinuePopupAction>( null, ( Core.Action _ ) =>
			   {
				   var action = dispatcher.GetAction<BattleContinuePopupAction>();
				   action.RecoveryEvent += () =>
				   {
					   dispatcher.RemoveAction<BattleContinuePopupAction>();
					   // The Retry RPC must return before onRetry runs, so StartRound is only sent
					   // after Retry completes. The give-up button is re-enabled afterwards.
					   engine.rpc.Call( Commands.Dungeon.Retry( 2 ), ( JsonObject result ) =>
					   {
						   callback.Invoke();
						   battleEngine.giveupButton.Reset();
					   } );
				   };
				   action.CancelEvent += () =>
				   {
					   dispatcher.RemoveAction<BattleContinuePopupAction>();
					   // Cancel goes back to the lose popup rather than resuming, because the
					   // battle is still lost.
					   ShowLosePopup( callback );
				   };
			   } );
		}

		private void ShowGiveupPopup( System.Action callback )
		{
			// The popup receives the current prize boxes along with the DUNGEON quest type.
			dispatcher.AddPopupAction<BattleGiveupPopupAction>( new BattleGiveupPopupAction.Args( battleEngine.prizeBoxes, BattleGiveupPopupAction.QuestType.DUNGEON ), ( Core.Action _ ) =>
			{
				BattleGiveupPopupAction action = dispatcher.GetAction<BattleGiveupPopupAction>();
				action.GiveUpEvent += () =>
				{
					dispatcher.RemoveAction<BattleGiveupPopupAction>();
					Giveup();
				};
				action.CancelEvent += () =>
				{
					dispatcher.RemoveAction<BattleGiveupPopupAction>();
					callback.Invoke();
				};
			} );
		}

		private void OnClickGiveupButton()
		{
			// A running battle pauses lazily and shows the popup from the pause callback. Before
			// the battle has started, it pauses at once.
			if( battleEngine.isBattleStarted )
			{
				battleEngine.LazyPause( () =>
				{
					ShowGiveupPopup( () =>
					{
						ResumeGiveup();
					} );
				} );
			}
			else
			{
				battleEngine.Pause();
				ShowGiveupPopup( () =>
				{
					ResumeGiveup();
				} );
			}
		}

		private void ResumeGiveup()
		{
			battleEngine.giveupButton.Reset();
			// Mirrors OnClickGiveupButton: a started battle resumes, while one that has not
			// started is played from the beginning.
			if( battleEngine.isBattleStarted )
			{
				battleEngine.Resume();
			}
			else
			{
				battleEngine.Play();
			}
		}

		private void Giveup()
		{
			engine.sound.Bgm.Stop();
			resources.LoadAndPlaySound( "_30730200" );
			// Resources are cleared only after the give-up effect finishes, and the action closes
			// only after the GiveUp RPC answers, using its new_completed value.
			view.giveupEffect.PlayModal( () =>
			{
				battleEngine.ClearAllResources();
				engine.rpc.Call( Commands.Dungeon.GiveUp(), ( JsonObject result ) =>
				{
					bool tempNewCompleted = (bool) result[ "new_completed" ];
					RemoveSelf( new Result( null, m_KeepBoxes, "GiveUp", tempNewCompleted ) );
				} );
			} );
		}

		private void OnClickPlayerSkillButton()
		{
			battleEngine.resources.LoadAndPlaySound("_26010101");

			var gmt = Container.Get<TutorialService>();
			gmt.OnClick();
			// When the tutorial service reports already, the engine pauses immediately; otherwise
			// the list opens from the LazyPause callback.
			if (gmt.already)
			{
				battleEngine.Pause();
				view.playerSkillUI.OpenPlayerSkillList();
            }
			else
			{
				battleEngine.LazyPause(() =>
				{
					view.playerSkillUI.OpenPlayerSkillList();
				});
			}
		}

		private void OnOpendPlayerSkillList()
		{
			var gmt = Container.Get<TutorialService>();
			gmt.OnCheckPoint();
		}

		private void OnDecidePlayerSkill(Models.PlayerSkill playerSkill)
		{
			var gmt = Container.Get<TutorialService>();
			gmt.OnClick();
			// パワーが足りなかったらpopup表示しreturn
			if (playerSkill.cost > engine.user.status.vitality)
			{
				ShowLackPlayerPowerPopup();
				return;
			}

			view.playerSkillUI.ClosePlayerSkillList(true);
			battleEngine.InvokeDungeonPlayerSkill(playerSkill);
			battleEngine.giveupButton.Reset();
			// Play is called only when the tutorial reports already; otherwise the battle is left
			// as the skill invocation leaves it.
			if (gmt.already)
			{
				battleEngine.Play();
			}
		}

		private void OnCancelPlayerSkill()
		{
			view.playerSkillUI.ClosePlayerSkillList(false);
			battleEngine.Resume();
		}

		private void ShowLackPlayerPowerPopup()
		{
			dispatcher.AddPopupAction<BattlePlayerPowerPopupAction>(null, (Core.Action _) =>
			{
				BattlePlayerPowerPopupAction action = dispatcher.GetAction<BattlePlayerPowerPopupAction>();
				action.CancelEvent += () =>
				{
					dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
				};
				action.BuyEvent += () =>
				{
					Container.Get<MagicShopService>().ShowPopup();
				};
				action.RecoveryEvent += () =>
				{
					dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
					// Sends the recovery request with no callback, so nothing here waits for it or
					// refreshes vitality.
					engine.rpc.Call(Commands.Quest.RecoverVitality(5), null);
				};
			});
		}

		private void OnChangeFastforwardButton(bool on)
		{
			// Sets the speed to 1.5x when on and 1x when off, and saves the choice so OnViewLoad
			// can restore the toggle next time.
			Time.timeScale = on ? 1.5f : 1f;
			if ( on )
			{
				PlayerPrefs.SetInt( "isDungeonBattleFastMode", 1 );
			}
			else
			{
				PlayerPrefs.SetInt( "isDungeonBattleFastMode", 0 );
			}
		}
	}
}
