/*
 * Drives the battlefield map screen. OnViewLoad builds the map model from one of three sources: a
 * server restore, a fresh entry or a return from battle. It then creates the cell, road, unit and
 * route-search objects, preloads sprites and wires up the buttons. Cell taps turn a route search
 * into a queue of cell ids in the model's moveTargetCellIds. Move tweens the main unit to the head
 * of that queue, and OnMoved pops it, runs the cell's event and calls OnMoveFinish to keep walking
 * while ids remain. Enemy, next and finish cells end the walk by handing the model and shared data
 * to the battle action, and escaping hands the give-up result to the result action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;

using Or.DI;
using Or.Net;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Battle.Extensions;
using Brirezo.Battle;
using Brirezo.Helpers;
using Brirezo.Views.BattlefieldMap;
using Brirezo.Battlefield;
using DI = Or.DI;

namespace Brirezo.Views
{
	/// <summary>
	/// Every map step reads and writes m_battlefield.moveTargetCellIds. A non-empty list means the
	/// unit is walking, and its first entry is the cell currently being walked to.
	/// </summary>
	public class BattlefieldMapAction : Action<BattlefieldMapView>
	{
		/// <summary>
		/// The constructor used picks the load path in OnViewLoad. A true restore wins; otherwise a
		/// null battlefield means a fresh entry with chapterId, level and deckIndex, and a non-null
		/// one means a return from battle.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly bool restore;
			public readonly int chapterId;
			public readonly int level;
			public readonly int deckIndex;
			public readonly Models.Battlefield battlefield;
			public readonly Battlefield.SharedData sharedData;

			public Args( bool restore )
			{
				this.restore = restore;
			}

			public Args( int chapterId, int level, int deckIndex )
			{
				this.chapterId = chapterId;
				this.level = level;
                this.deckIndex = deckIndex;
			}

			public Args( Models.Battlefield battlefield, Battlefield.SharedData sharedData )
			{
				this.battlefield = battlefield;
				this.sharedData = sharedData;
			}
		}

		private BattleResourceLoader m_resources;
		public BattleResourceLoader resources {
			get {
				// Cached after the first scene search. Unity's overloaded null check also treats a
				// destroyed loader as null, so a later access searches again.
				return m_resources != null ? m_resources : (m_resources = FindObjectOfType<BattleResourceLoader>());
			}
		}

		private BattlefieldFactory m_factory;
		public BattlefieldFactory factory {
			get {
				// Same lazy, cached scene lookup as resources.
				return m_factory != null ? m_factory : (m_factory = FindObjectOfType<BattlefieldFactory>());
			}
		}


		private Models.Battlefield m_battlefield;

		private SharedData m_sharedData;

		/// <summary>
		/// Keyed by cell id and replaced by the factory's dictionary during loading. It maps ids in
		/// moveTargetCellIds to scene positions.
		/// </summary>
		private Dictionary<int, Cell> m_cellUIs = new Dictionary<int, Cell>();

		/// <summary>
		/// Keyed by enemy index, the same key as m_battlefield.enemys.
		/// </summary>
		private Dictionary<int, Components.Unit> m_unitUIs = new Dictionary<int, Components.Unit>();

		public MainUnit mainUnit { get; private set; }

		private RouteSearcher m_routeSearcher;

		//Input control
		private bool m_isTouched = false;

		/// <summary>
		/// Cell ids of the previewed route in walking order, without the start cell. The last entry
		/// is the goal that a second tap must match to start moving.
		/// </summary>
		private List<int> m_visualizeRouteIds = new List<int>();

		/// <summary>
		/// Route segments and the arrow spawned for the preview; ClearVisualizeRoute destroys them
		/// and empties the list.
		/// </summary>
		private List<Transform> m_visualizeRoute = new List<Transform>();

		/// <summary>
		/// True while the model still holds target cells. Move, OnMoveFinish and RefreshMainUnit
		/// all branch on it.
		/// </summary>
		private bool m_canMove {
			get {
				return m_battlefield.moveTargetCellIds.Count > 0;
			}
		}

		/// <summary>
		/// Coroutine. Every path must set m_battlefield and m_sharedData before the shared setup
		/// below, except the restore branches that jump to the battle action and end with yield
		/// break.
		/// </summary>
		protected override IEnumerator OnViewLoad( ViewLoadEvent eventData ) {
			var response = engine.rpc.ObtainResponse();
			var args = (Args)eventData.args;
			//path 1. resotre
			//path 2. first enter
			//path 3. come back from next battle
			if( args.restore ) {
				// The restore payload holds the map under base and the prize boxes under boxes, so
				// the shared data is recreated here from it.
				yield return engine.rpc.CallWait( Commands.Battlefield.Restore(), response );
				var restoreData = (JsonDictionary)response.result;
				m_battlefield = new Models.Battlefield( (JsonDictionary)restoreData["base"] );
				m_sharedData = new SharedData();
				m_sharedData.prizeBoxes = new PrizeBoxes( (JsonDictionary)restoreData["boxes"] );

				// A battle was in progress, so no map is built; the battle action gets the
				// opponent name, remaining rounds, units and the same model and shared data.
				if( restoreData.ContainsKey( "is_battle" ) && (bool)restoreData["is_battle"] ) {
					var hash = new Hashtable();
					hash.Add( "vs_nickname", restoreData["vs_nickname"] );
					hash.Add( "round_remain", m_battlefield.roundRemain );
					hash.Add( "units", restoreData["units"] );
					var battleJson = hash.ToJson();
					dispatcher.MoveAction<BattlefieldBattleAction>( new BattlefieldBattleAction.Args( battleJson, m_battlefield, m_sharedData, (bool)restoreData["is_battle"] ));
					yield break;
				} else if( m_battlefield.cells[m_battlefield.currentCellId].cellType == "next" ) {
					yield return engine.rpc.CallWait( Commands.Battlefield.Next(), response );
					m_battlefield = new Models.Battlefield( (JsonDictionary)response.result );
				} else if( m_battlefield.cells[m_battlefield.currentCellId].cellType == "finish" ) {
					var hash = new Hashtable();
					hash.Add( "vs_nickname", string.Empty );
					hash.Add( "round_remain", m_battlefield.roundRemain );
					hash.Add( "units", restoreData["units"] );
					var battleJson = hash.ToJson();
					dispatcher.MoveAction<BattlefieldBattleAction>( new BattlefieldBattleAction.Args( battleJson, m_battlefield, m_sharedData, false ));
					yield break;
				}

				// Destroying and nulling the start effect makes OnViewMoved skip it, so it plays
				// only on a fresh entry.
				Destroy( view.startEffect.gameObject );
				view.startEffect = null;

			} else if( args.battlefield == null ) {
				//Enter new stage
				yield return engine.rpc.CallWait( Commands.Battlefield.Enter( args.chapterId, args.level, args.deckIndex ), response );
				m_battlefield = new Models.Battlefield( (JsonDictionary)response.result );
				m_sharedData = new SharedData();
	
			} else {
				//Revert from battle
				m_battlefield = args.battlefield;
				m_sharedData = args.sharedData;
				// Back from battle on a next cell, the following map is loaded. Otherwise the main
				// unit data is fetched again and set on the kept model.
				var cellType = m_battlefield.cells[m_battlefield.currentCellId].cellType;
				if( cellType == "next" ) {
					yield return engine.rpc.CallWait( Commands.Battlefield.Next(), response );
					m_battlefield = new Models.Battlefield( (JsonDictionary)response.result );

				} else {
					yield return engine.rpc.CallWait( Commands.Battlefield.GetChara(), response );
					m_battlefield.SetMainUnit( (JsonDictionary)response.result );
				}

				//Clear battle effect indicators
				m_battlefield.buffs.Clear();
				m_battlefield.debuffs.Clear();

				Destroy( view.startEffect.gameObject );
				view.startEffect = null;
			}

			// Cells must exist first, because roads and route nodes are both built from m_cellUIs.
			m_cellUIs = factory.CreateCells( m_battlefield );
			factory.CreateRoads( m_battlefield, m_cellUIs );
			var nodes = factory.CreateNodes( m_cellUIs );
			m_routeSearcher = new RouteSearcher( nodes );

			// Must run before the enemy UIs are created, because placing each enemy looks up the
			// cell holding its index.
			RemoveDeadEnemys( m_battlefield.cells, m_battlefield.enemys );

			// Requests are only queued here. LoadWait below loads them all, and the GetSpritePack
			// calls after it depend on that.
			resources.AddLoadUri( m_battlefield.mainUnit, "right", new[] { "idle", "run", "damage" } );
			resources.AddLoadUri( m_battlefield.mainUnit, "left", new[] { "idle", "run", "damage" } );

			m_battlefield.enemys.Values.ToList().ForEach( enemy => {
				resources.AddLoadUri( enemy, "left", "idle" );
			});

			//Load Background image
			resources.AddLoadUri( string.Format( "BattleBg/{0}/{0}.png", m_battlefield.background ), true);

			yield return resources.LoadWait();

			//Create enemys
			m_battlefield.enemys.Keys.ToList().ForEach( enemyIndex => {
				var enemyModel = m_battlefield.enemys[enemyIndex];
				var enemyUI = factory.CreateUnit( enemyModel );
				var enemyIdleSprites = resources.GetSpritePack( enemyModel, "left", "idle" );
				enemyUI.Play( enemyIdleSprites );
				m_unitUIs.Add( enemyIndex, enemyUI );
				// Each enemy is placed on the first cell whose model holds its enemy index.
				enemyUI.transform.position = m_cellUIs.Values.ToList().Find( (cell) => {
					return cell.model.enemyIndex == enemyIndex;
				}).transform.position;
			});

			//Create main unit
			mainUnit = factory.CreateMainUnit( m_battlefield.mainUnit );
			// The main unit starts on the model's current cell.
			mainUnit.transform.position = m_cellUIs[m_battlefield.currentCellId].transform.position;

			// The route preview toggle shows only when the user has the route visualizer effect.
			// Without it the shared flag is forced off.
			if( engine.user.status.HasEffect( (int)ItemEffectType.ROUTE_VISUALIZER ) ) {
				view.routeVisualizeButton.on = m_sharedData.visualizeRoute;
				view.routeVisualizeButton.ChangeValueEvent += OnChangeRouteVisualize;
			} else {
				view.routeVisualizeButton.gameObject.SetActive( false );
				m_sharedData.visualizeRoute = false;
			}

			m_cellUIs.Values.ToList().ForEach( cell => {
				cell.ClickEvent += OnClickCell;
			});

			view.escapeButton.ClickEvent += OnClickEscapeButton;
			view.fastforwardButton.ChangeValueEvent += OnChangeFastforwardButton;
			view.resetButton.OnClickAsObservable().Subscribe( _ => {
				view.battlefieldCamera.ResetZoom();
			});
			view.changeDeckButton.OnClickAsObservable().Subscribe( _ => {
				OnClickChangeDeckButton();
			});
			view.deckSelector.ChangeEvent += OnDeckSelectorChange;

			//View initializing
			view.battlefieldCamera.zoom = engine.userSettings.battlefieldZoomRate * 297f;
			view.battlefieldCamera.LookAt( mainUnit.transform.position );

			// The fast mode flag is kept in PlayerPrefs as 1 or 0. Any nonzero value turns the
			// button on, and a missing key reads as 0.
			int fast = PlayerPrefs.GetInt( "isBattleFieldFastMode" );
			if( fast == 0){
				view.fastforwardButton.on = false;
			}else{
				view.fastforwardButton.on = true;
			}
			
			view.deckSelectorGroup.gameObject.SetActive( false );
			view.background.Change( m_battlefield.background );
			view.roundIndicator.round = m_battlefield.roundRemain;
			view.areaName.text = m_battlefield.stageName;
			view.prizeBoxesIndicator.Initialize( m_sharedData.prizeBoxes );
			view.buffIndicator.SetBuff( m_battlefield.buffs );
			view.buffIndicator.SetDebuff( m_battlefield.debuffs );
			// With no pending targets this only applies the stored direction with the idle motion.
			RefreshMainUnit();
		}

		/// <summary>
		/// Indexes are collected first and removed afterwards, because removing from a dictionary
		/// while enumerating its keys throws. An enemy is dropped when no cell holds its index or
		/// its cell is already marked moved. Example: enemies 0 and 1, with 1 on a moved cell,
		/// leave only 0.
		/// </summary>
		private void RemoveDeadEnemys( Dictionary<int, BattlefieldCell> cells, Dictionary<int, Models.Unit> enemys ) {
			var enemyIndexAtDead = new List<int>();
			foreach( var enemyIndex in enemys.Keys ) {
				var cell = cells.Values.ToList().Find( (cp) => {
					return cp.enemyIndex == enemyIndex;
				});
				if( cell == null ) {
					Debug.Break();
				}
				if( cell == null || cell.moved ) {
					enemyIndexAtDead.Add( enemyIndex );
				}
			}
			enemyIndexAtDead.ForEach( i => enemys.Remove( i ) );
		}

		/// <summary>
		/// Starts the music, plays the start effect if OnViewLoad kept it, and resumes walking if
		/// the loaded model already has target cells.
		/// </summary>
		public void OnViewMoved(){
			//Starting
			engine.sound.Bgm.Play( "battle3" );
			if( view.startEffect != null ) {
				view.startEffect.PlayModal();
			}

			if( m_canMove ) {
				// The camera follows the unit only while it walks; OnMoveFinish clears the target.
				view.battlefieldCamera.target = mainUnit.transform;
				Move();
			}
		}

		private void OnViewRemove() {
			resources.UnloadAllBattleSounds();
			engine.spriteCache.RemoveAll();
			engine.userSettings.battlefieldZoomRate = view.battlefieldCamera.zoom/297f;

			engine.userSettings.Save();
		}
		
		/// <summary>
		/// Checked every frame; while the primary button or touch is down, OnTouchScreen is called.
		/// </summary>
		private void Update(){
			if( Input.GetMouseButton( 0 ) && !m_isTouched ){
				m_isTouched = true;
				OnTouchScreen();
			}
			m_isTouched = false;
		}

		/// <summary>
		/// A touch anywhere during a walk cuts the queue down to the cell being walked to, so the
		/// unit stops there.
		/// </summary>
		private void OnTouchScreen() {
			if( m_battlefield.moveTargetCellIds.Count > 0 ) {
				engine.sound.Se.Play( SystemSoundType.Codes.CLICK );
				StopMoveMainUnit();
			}
		}

		/// <summary>
		/// A tap while walking only stops the walk. A tap while idle plans a route from the current
		/// cell, either as a preview or as an immediate move.
		/// </summary>
		private void OnClickCell( Cell cell ) {
			if( view.battlefieldCamera.isScrolling ) { return; }//Exit here if scrolling
			// The old preview objects are destroyed first, but the ids in m_visualizeRouteIds are
			// kept so the second-tap check can still match.
			ClearVisualizeRoute();

			var moveTargetCellIds = m_battlefield.moveTargetCellIds;
			if( moveTargetCellIds.Count > 0 ) {
				StopMoveMainUnit();
				return;
			}

			var goalCellId = cell.model.cellId;
			if( moveTargetCellIds.Count > 0 && goalCellId == moveTargetCellIds[0] ) {
				return;
			}

			int currentCellId = m_battlefield.currentCellId;
			if( moveTargetCellIds.Count > 0 ) {
				currentCellId = moveTargetCellIds[0];
			}

			if( view.routeVisualizeButton.on ) {
				OnClickCellVisualizeMode( cell, currentCellId, goalCellId );
				return;
			}

			//Search Route to destanation
			var goalNode = m_routeSearcher.Search( currentCellId, cell.model.cellId );

			//Push route node in battlefield.moveTargetCellIds for move
			PushParentNode( goalNode );

			// Stays false when PushParentNode added nothing, that is, when the search returned
			// null or a node with no parent.
			if( m_canMove ) {
				view.battlefieldCamera.target = mainUnit.transform;
				Move();
			}
		}

		/// <summary>
		/// A first tap on a goal draws the route. Tapping the same goal again, while it is still
		/// the last previewed id, starts the walk along a fresh search.
		/// </summary>
		private void OnClickCellVisualizeMode( Cell cell, int currentCellId, int goalCellId ) {
			//2番目のセルをタッチしたら移動開始
			if( m_visualizeRouteIds.Count > 0 && m_visualizeRouteIds[m_visualizeRouteIds.Count - 1] == goalCellId ) {
				m_visualizeRouteIds.Clear();
				//Search Route to destanation
				var goalNode = m_routeSearcher.Search( currentCellId, cell.model.cellId );
				//Push route node in battlefield.moveTargetCellIds for move
				PushParentNode( goalNode );
				if( m_canMove ) {
					view.battlefieldCamera.target = mainUnit.transform;
					Move();
				}
				return;
			}

			m_visualizeRouteIds.Clear();

			//Search Route to destanation
			var tmpNodePointer = m_routeSearcher.Search( currentCellId, cell.model.cellId );

			PushParentNodeVisualize( tmpNodePointer );

			// Each segment sits on the previous cell and is turned toward the next one. It starts
			// from the current cell because the id list leaves it out. Example: current 3 and
			// route [5, 8] give a segment on 3 facing 5, one on 5 facing 8, then the arrow on 8.
			var tmpCell = m_cellUIs[currentCellId];
			m_visualizeRouteIds.ForEach( (i) => {
				var nextCell = m_cellUIs[i];
				var route = factory.CreateVisualizeRoute( tmpCell );
				route.rotation = BattlefieldFactory.GetLookRotation( tmpCell.transform, nextCell.transform );
				m_visualizeRoute.Add( route );
				tmpCell = nextCell;
			});

			var goalCell = m_cellUIs[goalCellId];
			var arrowObj = factory.CreateVisualizeRouteArrow( goalCell );
			m_visualizeRoute.Add( arrowObj );

		}

		/// <summary>
		/// Walks from the goal up to the root, inserting each id at the front, so the queue ends up
		/// in walking order without the start cell. Example: goal 8 with parent 5, whose parent 3
		/// has no parent, gives [5, 8]. Callers reach it only with an empty queue, so no older
		/// route is mixed in.
		/// </summary>
		private void PushParentNode( Node node ) {
			if( node == null || node.parentNode == null) {
				return;
			}

			m_battlefield.moveTargetCellIds.Insert( 0, node.id );
			PushParentNode( node.parentNode );
		}

		/// <summary>
		/// Same walk as PushParentNode, but it fills the preview list instead of the move queue.
		/// </summary>
		private void PushParentNodeVisualize( Node node ) {
			if( node == null || node.parentNode == null) {
				return;
			}

			m_visualizeRouteIds.Insert( 0, node.id );
			PushParentNodeVisualize( node.parentNode );
		}

		/// <summary>
		/// Requires a non-empty queue. currentCellId moves to the target before the tween starts,
		/// so RefreshMainUnit faces it and OnMoved treats it as the arrival cell.
		/// </summary>
		private void Move() {
			resources.LoadAndPlaySound( "_30800001" );
			// Deck changes stay blocked for the whole walk; OnMoveFinish enables the button again
			// once the queue is empty.
			view.changeDeckButton.interactable = false;
			var currentCellId = m_battlefield.moveTargetCellIds[0];
			m_battlefield.currentCellId = currentCellId;
			var cell = m_cellUIs[currentCellId];

			RefreshMainUnit( "run" );

			// iTween calls OnMoved by name on this object when the tween ends, so renaming that
			// method breaks the walk.
			iTween.MoveTo( mainUnit.gameObject, iTween.Hash( 
				"position", cell.transform.position,
				"time", Rules.GetBattleFieldMoveTime( m_sharedData.mapFastforward ),
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnMoved",
				"oncompletetarget", this.gameObject
			));
		}

		/// <summary>
		/// Pops the reached cell, returns the unit to idle and runs the cell's event only once. A
		/// cell already marked moved just continues the walk.
		/// </summary>
		private void OnMoved() {
			if( m_battlefield.moveTargetCellIds.Count > 0 ) {
				m_battlefield.moveTargetCellIds.RemoveAt( 0 );
			}
			var motion = resources.GetSpritePack( m_battlefield.mainUnit, m_battlefield.side, "idle" );
			mainUnit.Play( motion );


			var currentCellId = m_battlefield.currentCellId;
			var cell = m_cellUIs[currentCellId];

			if( cell.model.moved ){
				OnMoveFinish();
			}else{
				cell.model.moved = true;

				// Handlers that keep walking call OnMoveFinish. Enemy, next and finish cells leave
				// the map instead, which ends the walk here.
				switch( cell.model.cellType ) {
					case "enemy":
					case "next":
					case "finish":
						OnMovedEnemy( cell );
						break;

					case "box":
						OnMovedBox( cell );
						break;

					case "positive":
						OnMovedPositive( cell );
						break;

					case "negative":
						OnMovedNegative( cell );
						break;

					default:
						OnMoveFinish();
						break;
				}
			}
		}

		private void OnMovedEnemy( Cell cell ) {

			//Load Encount Sound and Effect
			var sound = DI.Container.Get<SoundService>().Se;
			sound.LoadAtPath( SoundHelper.GetSePath( "_30800032" ), () => {
				sound.Play( "_30800032" );
			});
			sound.LoadAtPath( SoundHelper.GetSePath( "_30800026" ), () => {
				sound.Play( "_30800026" );
			});

			view.encountEffect.transform.position = cell.lefttop;
			view.encountEffect.PlayModal();
			// The enemy is removed and currentCellId is set before the action switch. The model
			// passed to the battle keeps the unit on this cell, and a return to the map will not
			// recreate the enemy.
			DI.Container.Get<RpcService>().Call( Commands.Battlefield.Move( cell.model.cellId ), result => {
				m_battlefield.enemys.Remove( cell.model.enemyIndex );
				m_battlefield.currentCellId = cell.model.cellId;
				dispatcher.MoveAction<BattlefieldBattleAction>( new BattlefieldBattleAction.Args( 
					(JsonDictionary)result,
					m_battlefield,
					m_sharedData,
					true
				));
			});
		}

		/// <summary>
		/// The server is told of the move without waiting for a reply. The walk continues once the
		/// cell effect ends, while the prize box is added only after the drop effect finishes.
		/// </summary>
		private void OnMovedBox( Cell cell ) {
			DI.Container.Get<RpcService>().Call( Commands.Battlefield.Move( cell.model.cellId ) );

			Brirezo.Components.UI.UILWFObject targetEffect = null;
			// Rarity strings 1, 2 and 3 pick the bronze, silver and gold drop effects.
			switch( cell.model.rarity ) {
				case "1":
					targetEffect = view.dropBronzeEffect;
					break;
			case "2":
					targetEffect = view.dropSilverffect;
					break;
				case "3":
					targetEffect = view.dropGoldEffect;
					break;
			}

			resources.LoadAndPlaySound( "_30710100" );
			cell.PlayOnceParts( "BattleEffect", ()=>{
				targetEffect.PlayOnce( 
					1, 
					()=>{
						m_sharedData.prizeBoxes.Add( cell.model.rarity );
					}
				);
				OnMoveFinish();
			});
		}

		/// <summary>
		/// A recovery result shows a number on the unit. Any other effect type replaces the buff
		/// list with that single type and plays a two-part effect. The walk continues only after
		/// the cell animation.
		/// </summary>
		private void OnMovedPositive( Cell cell ) {
			DI.Container.Get<RpcService>().Call( Commands.Battlefield.Move( cell.model.cellId ), result => {
				resources.LoadAndPlaySound( "_26010202" );
				view.meritEffect.transform.position = cell.lefttop;
				view.meritEffect.PlayModal();
				cell.PlayOnceParts( string.Empty, () => {
					var effectType = (string)result["effect_type"];
					if( effectType == "recovery" ) {
						var wrapper = BattlefieldFactory.CreateNumberEffect( resources, effectType, (int)result["effect_value"], mainUnit.transform );
						wrapper.transform.SetParent( mainUnit.transform );
						wrapper.Play();
					} else {
						var effectL = BattlefieldFactory.CreateEffect( resources, effectType, mainUnit.transform, "add" );
						effectL.transform.SetParent( mainUnit.transform );
						effectL.Play();
						var effectR = BattlefieldFactory.CreateEffect( resources, effectType + "_icon", mainUnit.transform, "normal" );
						effectR.transform.SetParent( mainUnit.transform );
						effectR.Play();

						m_battlefield.buffs.Clear();
						m_battlefield.buffs.Add( effectType );
						view.buffIndicator.SetBuff( m_battlefield.buffs );
					}
					OnMoveFinish();
				});
			});
		}

		/// <summary>
		/// Like OnMovedPositive, but the unit plays its damage motion until the demerit effect
		/// ends. A damage result shows a continuous number, and other types replace the debuff
		/// list.
		/// </summary>
		private void OnMovedNegative( Cell cell ) {
			DI.Container.Get<RpcService>().Call( Commands.Battlefield.Move( cell.model.cellId ), result => {
				resources.LoadAndPlaySound( "_25011001" );

				var motion = resources.GetSpritePack( m_battlefield.mainUnit, m_battlefield.side, "damage" );
				mainUnit.Play( motion );

				view.demeritEffect.transform.position = cell.lefttop;
				view.demeritEffect.PlayModal( () => {
					var motion2 = resources.GetSpritePack( m_battlefield.mainUnit, m_battlefield.side, "idle" );
					mainUnit.Play( motion2 );
				});
				cell.PlayOnceParts( string.Empty, () => {
					var effectType = (string)result["effect_type"];
					if( effectType == "damage" ) {
						var wrapper = BattlefieldFactory.CreateNumberEffect( resources, "continuous", (int)result["effect_value"], mainUnit.transform );
						wrapper.transform.SetParent( mainUnit.transform );
						wrapper.Play();
					} else {
						//Play effect
						var effectL = BattlefieldFactory.CreateEffect( resources, effectType, mainUnit.transform, "add" );
						effectL.transform.SetParent( mainUnit.transform );
						effectL.Play();
						var effectR = BattlefieldFactory.CreateEffect( resources, effectType + "_icon", mainUnit.transform, "normal" );
						effectR.transform.SetParent( mainUnit.transform );
						effectR.Play();

						m_battlefield.debuffs.Clear();
						m_battlefield.debuffs.Add( effectType );
						view.buffIndicator.SetDebuff( m_battlefield.debuffs );
					}
					OnMoveFinish();
				});

			});
		}

		/// <summary>
		/// Runs after each cell event. It keeps walking while ids remain; otherwise it enables deck
		/// changes again and stops the camera from following the unit.
		/// </summary>
		private void OnMoveFinish() {
			if( m_canMove ) {
				Move();
			} else {
				view.changeDeckButton.interactable = true;
				view.battlefieldCamera.target = null;
			}
		}

		/// <summary>
		/// The camera is disabled while the popup is open, and handlers are attached once the popup
		/// action exists. Giving up removes the popup and escapes; cancelling removes it, resets
		/// the button and enables the camera again.
		/// </summary>
		private void OnClickEscapeButton() {
			view.battlefieldCamera.enabled = false;
			dispatcher.AddPopupAction<BattlefieldEscapePopupAction>( new BattlefieldEscapePopupAction.Args( m_sharedData.prizeBoxes ), _ => {
				var ac = dispatcher.GetAction<BattlefieldEscapePopupAction>();
				ac.GiveUpEvent += () => {
					dispatcher.RemoveAction<BattlefieldEscapePopupAction>();
					Escape();
				};
				ac.CancelEvent += () => {
					dispatcher.RemoveAction<BattlefieldEscapePopupAction>();
					view.escapeButton.Reset();
					view.battlefieldCamera.enabled = true;
				};
			});
		}

		/// <summary>
		/// Sets the flag that Move reads for the tween time and saves it as 1 or 0 for the next
		/// load.
		/// </summary>
		private void OnChangeFastforwardButton( bool on ) {
			m_sharedData.mapFastforward = on;
		//Create Fastmode status
			if(on){
				PlayerPrefs.SetInt("isBattleFieldFastMode",1);
			}else{
				PlayerPrefs.SetInt("isBattleFieldFastMode",0);
			}
		}

		/// <summary>
		/// Works as a toggle on the selector's visibility. The first click fetches decks and opens
		/// the selector on the current deck. The next click applies the chosen deck, reloads the
		/// new main unit's sprites and closes the selector when loading ends.
		/// </summary>
		private void OnClickChangeDeckButton() {
			if( view.deckSelectorGroup.gameObject.activeInHierarchy == false ) {
				view.changeDeckButton.interactable = false;
				view.battlefieldCamera.enabled = false;
				engine.rpc.Call( Commands.Battlefield.GetDecks(), result => {
					view.deckSelectorGroup.gameObject.SetActive( true );
					view.deckSelector.SetData( (JsonCollection)result, false );
					view.deckSelector.Select( m_battlefield.deckIndex );
				});
			} else {
				
				// The deck index changes locally before the server replies.
				var deckNumber = view.deckSelector.currentDeckNumber;
				m_battlefield.deckIndex = deckNumber;
				engine.rpc.Call( Commands.Battlefield.ChangeDeck( deckNumber ), result => {
					m_battlefield.SetMainUnit( (JsonDictionary)result );
					resources.AddLoadUri( m_battlefield.mainUnit, "right", new[] { "idle", "run", "damage" } );
					resources.AddLoadUri( m_battlefield.mainUnit, "left", new[] { "idle", "run", "damage" } );
					resources.Load( ()=>{
						RefreshMainUnit();
						view.battlefieldCamera.enabled = true;
						view.deckSelectorGroup.gameObject.SetActive( false );
					});
				});
			}
		}

		/// <summary>
		/// Apply is enabled only when the chosen deck has at least one unit with now_life above
		/// zero.
		/// </summary>
		private void OnDeckSelectorChange( int deckNumber ) {
			var deckJson = (JsonCollection)view.deckSelector.GetDeckJson( deckNumber );
			view.changeDeckButton.interactable = deckJson.Find( ( unit ) => {
				return ( (int)unit["now_life"] ) > 0;
			}) != null;
		}

		/// <summary>
		/// Switching preview mode drops any queued walk and any preview.
		/// </summary>
		private void OnChangeRouteVisualize( bool on ) {
			m_sharedData.visualizeRoute = on;
			m_battlefield.moveTargetCellIds.Clear();
			m_visualizeRouteIds.Clear();
			ClearVisualizeRoute();
		}

		private void ClearVisualizeRoute() {
			m_visualizeRoute.ForEach( i => { Object.Destroy( i.gameObject );} );
			m_visualizeRoute.Clear();
		}

		/// <summary>
		/// While walking, the unit faces the first target. The direction is stored in the model, so
		/// a later idle refresh keeps it. Setting currentCellId here repeats what Move does.
		/// </summary>
		private void RefreshMainUnit( string motionName = "idle" ) {
			if( m_canMove ) {
				var currentCellId = m_battlefield.moveTargetCellIds[0];
				m_battlefield.currentCellId = currentCellId;
				var cell = m_cellUIs[currentCellId];
				m_battlefield.direction = ( cell.transform.position - mainUnit.transform.position ).normalized;
			}
			mainUnit.SetDirection( resources, m_battlefield.mainUnit, m_battlefield.direction, motionName );
		}

		/// <summary>
		/// Gives up on the server, then plays the escape effect and moves to the result action with
		/// the server's result.
		/// </summary>
		private void Escape() {
			engine.rpc.Call( Commands.Battlefield.GiveUp(), result => {
				engine.sound.Bgm.Stop();
				resources.LoadAndPlaySound( "_30730150" );
				view.escapeEffect.PlayModal( ()=>{
					dispatcher.MoveAction<BattlefieldResultAction>( new BattlefieldResultAction.Args( (JsonDictionary)result ) );
				});
			});
		}

		/// <summary>
		/// Keeps only the cell being walked to. Example: [4, 7, 9] becomes [4]; OnMoved then pops 4
		/// and the walk ends there. It needs a non-empty list, which both callers check.
		/// </summary>
		private void StopMoveMainUnit() {
			var moveTargetCellIds = m_battlefield.moveTargetCellIds;
			var stopCellId = moveTargetCellIds[0];
			moveTargetCellIds.Clear();
			moveTargetCellIds.Add( stopCellId );
		}
	}
}
