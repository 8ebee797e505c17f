/*
 * Shows the result of one gacha draw and offers the next step. On view load it takes the passed
 * Args, loads and shows the feather bonus image when a bonus is present, fills the card panel from
 * the envelope JSON, starts the fairy animation and preloads two fairy voices. Button listeners
 * are added only when the fairy animation raises "showEffectEnd". They are removed before a new
 * draw RPC or a move to MypageAction. A non-null bonus drives the feather image, its activation
 * and the start-then-loop feather effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Queries;
using Brirezo.Models;
using Brirezo.Types;
using Or.Serialization;

namespace Brirezo.Views
{

	public class GachaResultAction : Brirezo.Core.Action<GachaResultView>
	{
		private Args m_args;

		public GachaResultAction()
		{
		}

		protected override IEnumerator OnViewLoad( Brirezo.Core.ViewLoadEvent eventData ){
			// The "as" cast gives null for any other args type, and every later step reads m_args.
			m_args = eventData.args as Args;

			// setFeather is awaited first, so the feather bundle is loaded before the card panel
			// is built.
			yield return StartCoroutine( setFeather() );
			yield return StartCoroutine( SetupView() );

			SetupFairy();

			yield return Or.DI.Container.Get<SoundService>().Voice.LoadFairyVoiceWait( new string[]{
				"v006",
				"v007"
			});		
		}

		private LWF.Movie _fairy;

		private IEnumerator setFeather(){

			if( m_args.bonus != null ){
				// The bundle has to be fetched before LoadBundleAsset reads the sprite from it
				// synchronously; a quantity of 5 loads "GachaImages/silverfeather_5".
				yield return StartCoroutine( loadAssetImages( (int)m_args.bonus["quantity"] ) );

				string path = ImageHelper.GetGachaImageSilverFeatherPath( (int)m_args.bonus["quantity"]);
				AssetLoadService loader = Or.DI.Container.Get<AssetLoadService>();
				Sprite spr = loader.LoadBundleAsset<Sprite>( path );
				view.FeatherImage.sprite = spr;

				view.Feather.SetActive(true);
			}


		}

		/// <summary>
		/// Loads the index and that one bundle in a single ParallelRequest, then polls isDone once
		/// per frame until both finish.
		/// </summary>
		private IEnumerator loadAssetImages( int _quantity ){
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex();

			req.LoadBundleAsync( "GachaImages/"+"silverfeather"+"_"+_quantity,
				onLoadedBundle: null );
			
			req.Request();

			while( !req.isDone ){
				yield return null;
			}

		}


		private IEnumerator SetupView(){
			yield return view.background.LoadWait();
			SetCardCount( engine.user.status );
			SetResume( m_args.envelope, m_args.iconSprite, m_args.modelTexture, m_args.is_redraw );
		}

		private void SetCardCount( UserStatus status ){
			// With 12 cards and a limit of 50 this shows "12/50".
			view.cardCount.text = string.Format( "{0}/{1}", status.cardCount, status.maxCardCount );
		}

		private void SetResume( JsonObject envelope, Sprite iconSprite, Components.PaletteImageTexture modelTexture, bool isRedraw ){

			view.icon.Load( ImageHelper.GetCharaIconPath( envelope["card_id"] ) );
			// The honor name is set and shown only when the key exists and its value is non-empty.
			if( envelope.dictionary.ContainsKey( "honor_name" ) && !string.IsNullOrEmpty( (string)envelope["honor_name"] ) ) {
				view.honorName.text = (string)envelope["honor_name"];
				view.honorName.gameObject.SetActive( true );
			}
			view.cardName.text = envelope["card_name"];
			view.hp.number = envelope["max_hp"];
			view.attack.number = envelope["attack"];
			view.defence.number = envelope["defence"];
			view.mattack.number = envelope["mattack"];
			view.mdefence.number = envelope["mdefence"];
			view.description.text = envelope["description"];

			view.jobIcon.Initialize( envelope["job_id"] );
			view.jobRankStars.Refresh( envelope["base_job_rank"], envelope["max_job_rank"] );
			// The job name comes from the master Jobs row that matches both job_id and
			// base_job_rank.
			view.jobName.text = engine.master.Get<Jobs>().rows.Find( row => row.jobId == (int)envelope["job_id"] && row.jobRank == (int)envelope["base_job_rank"] ).jobName;

			view.model.paletteImageTexture = modelTexture;

			// On a redraw both adopt buttons are disabled, while the end button stays usable.
			if( isRedraw ){
				view.moreAdoptButton.interactable = false;
				view.itemAdoptButton.interactable = false;
			}
			if( m_args.bonus != null ){
				view.Feather.SetActive(true);
			}
		}

		private void SetupFairy(){
			iTween.FadeFrom (view.messageWindow, iTween.Hash (
				"alpha", (int)0,
				"time", (double)0.3, 
				"delay", (double)0.3
			));

			_fairy = view.lwfPlayer[ "fairyAnime" ];
			_fairy.GotoAndPlay( "showFromRight" );
			// Until this event fires, clicks do nothing because no listeners are attached; with a
			// bonus, the start effect then hands off to the loop effect through OnFeatherStart.
			view.lwfPlayer.lwf.SetEventHandler("showEffectEnd", delegate(LWF.Movie movie, LWF.Button button) {
				ActivateButtons();
				if( m_args.bonus != null ){
					view.lwfpx_feather_start.Init();
					view.lwfpx_feather_start.FinalizeEvent += OnFeatherStart;
					view.lwfpx_feather_start.PlayEndAction_Init(string.Empty);
				}
			});
		}

		/// <summary>
		/// Called by the start effect's FinalizeEvent; the name argument is not used.
		/// </summary>
		public void OnFeatherStart(string _name){
			view.lwfpx_feather_loop.Init();
			view.lwfpx_feather_loop.Play(string.Empty);
		}

		private void ActivateButtons(){
			view.itemAdoptButton.onClick.AddListener( OnClickItemAdopt );
			view.moreAdoptButton.onClick.AddListener( OnClickMoreAdopt );
			view.endButton.onClick.AddListener( OnClickEnd );
		}

		private void DeactivateButtons(){
			view.itemAdoptButton.onClick.RemoveListener( OnClickItemAdopt );
			view.moreAdoptButton.onClick.RemoveListener( OnClickMoreAdopt );
			view.endButton.onClick.RemoveListener( OnClickEnd );
		}

		private void OnClickItemAdopt(){
			var args = new ItemAction.Args( "supply", "adopt", true );
			dispatcher.AddPopupAction<ItemAction>( args );
		}

		private void OnClickMoreAdopt(){
			// A full roster opens the error popup instead of the magic stone popup.
			if( engine.user.status.cardCount >= engine.user.status.maxCardCount ) {
				dispatcher.AddPopupAction<GachaErrorFullEmployeeAction>();
			}
			else {
				// OnAdopt is subscribed only after the popup action has been added, so GetAction
				// can find it.
				dispatcher.AddPopupAction<GachaMagicStonePopupAction>( onAddedAction: _ => {
					dispatcher.GetAction<GachaMagicStonePopupAction>().AcceptEvent += OnAdopt;
				} );
			}
		}

		/// <summary>
		/// Listeners are removed before the RPC so the buttons cannot start a second draw while one
		/// is pending; on completion the result is ignored and the screen moves to
		/// GachaSelectAction.
		/// </summary>
		private void OnAdopt()
		{
			DeactivateButtons();
			engine.rpc.Call( Commands.Gacha.Draw(), OnCompleteDraw );
		}
		
		private void OnCompleteDraw( JsonObject result )
		{
			engine.dispatcher.MoveAction<GachaSelectAction>();
		}
		
		private void OnClickEnd(){
			DeactivateButtons();
			engine.dispatcher.MoveAction<MypageAction>();
		}

		private void OnViewAdd ()
		{
			// Rarity 1 or 2 gets the first message with v006, and 3 or more gets v007; the
			// evaluation popup needs rarity 4 or more plus every user and config flag below.
			if ((int)m_args.envelope ["rarity"] < 3) {
				view.message.text = "採用決定！\n今回採用した人はこの人だよ！";
				Or.DI.Container.Get<SoundService>().Voice.PlayFairy("v006");
			} else {
				view.message.text = "わぁ！すごい人を採用したね！\nさすが社長！";
				Or.DI.Container.Get<SoundService>().Voice.PlayFairy("v007");
			}
			
			if( (int)m_args.envelope["rarity"] > 3 && engine.user.evaluationOpen && engine.user.evaluationType == Evaluation.GACHA && engine.user.gachaFreeDrown && engine.config.general.IS_EVALUATIONABLE ) {
				dispatcher.AddPopupAction<EvaluationInductionAction>();
			}
		}
		private void OnViewRemove ()
		{
		}

		/// <summary>
		/// A null bonus means no feather image, no feather effects and no feather object
		/// activation.
		/// </summary>
		public class Args : Brirezo.Core.ActionArgs
		{
			public JsonObject envelope;
			public Sprite iconSprite;
			public Components.PaletteImageTexture modelTexture;
			public bool is_redraw;
			public JsonObject bonus;
			public Args( JsonObject envelope, Sprite iconSprite, Components.PaletteImageTexture modelTexture, bool _is_redraw, JsonObject _bonus ) : base( ){
				this.envelope = envelope;
				this.iconSprite = iconSprite;
				this.modelTexture = modelTexture;
				this.is_redraw = _is_redraw;
				this.bonus = _bonus;
			}
		}
	}
}
