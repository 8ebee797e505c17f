/*
 * Runs the battlefield top page. On load it asks the server, in order, whether entry is allowed,
 * the round limit and the battlefield deck, and takes the deck's leader card. It then picks and
 * loads a leader voice, fetches the areas, starts the BGM and loads the leader's idle and run
 * textures before building the area buttons and the leader unit. Clicking an area opens
 * BattlefieldAreaDetailAction with this shared state. Its EnterEvent plays the run animation and
 * the voice, resets the special voice flags and moves to BattlefieldMapAction. One response object
 * is reused, so each result is read before the next call.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using Brirezo.Core;
    using Brirezo.Commands;
    using Brirezo.Helpers;
    using Brirezo.Components;
    using Brirezo.Models;
    using Brirezo.Services;
    using Or.DI;
    using Or.Serialization;
    using UniLinq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using System;

    /// <summary>怪物迷宫顶层页面</summary>
    public class BattlefieldTopAction : Core.Action<BattlefieldTopView>
    {
        private Boolean _canEnter;
        private Int32 _roundCount;
        private Card _leader;
        /// <summary>
        /// Filled by the parallel texture loads. The same dictionary is handed to each detail
        /// popup, keyed by the animation names passed to Unit.Play.
        /// </summary>
        private Dictionary<String, PaletteImageTexture> _modelTextures = new Dictionary<string, PaletteImageTexture>();
		/// <summary>
		/// Default voice key. OnViewLoad may switch it to "v032", and OnEnter plays whichever key
		/// is set.
		/// </summary>
		private string m_voiceKey = "v014";

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            RpcService.Response response = engine.rpc.ObtainResponse();
            
            yield return engine.rpc.CallWait(Commands.Battlefield.CanEnter(), response);
            _canEnter = (Boolean)response.result;
            yield return engine.rpc.CallWait(Commands.Battlefield.GetRoundLimit(), response);
            _roundCount = (Int32)response.result;
            yield return engine.rpc.CallWait(Commands.Deck.Get(DeckMode.DECK_BATTLE_FIELD), response);

            // First throws if the deck has no card flagged as leader.
            _leader = ModelHelper.GetList<Card>((JsonCollection)response.result["cards"]).First(a => a.leader);

			yield return this.engine.rpc.CallWait(CardBook.GetCardsVoices(new int[] {
				(int)_leader.cardId
			}), response);
			// Voice lists are keyed by the card id as a string.
			var voices = response.result.dictionary[_leader.cardId.ToString()].collection;
			var special = Enumerable.FirstOrDefault<JsonObject>(Enumerable.Where<JsonObject>(voices, i => (string)i == "v032"));

			// Random.Range with int bounds excludes the upper bound, giving 0 or 1. So when "v032"
			// exists, it is chosen half the time.
			if (special != null && UnityEngine.Random.Range (0, 2) == 1) {
				this.m_voiceKey = "v032";
			}
			yield return Container.Get<SoundService> ().Voice.LoadVoiceWait(new int[] {
				(int)_leader.cardId
			}, new string[] {
				this.m_voiceKey
			}, null);
			// The areas result stays in response until SetupView, because nothing between here and
			// there uses the RPC response.
			yield return engine.rpc.CallWait(Commands.Battlefield.GetAreas(), response);

            SoundService sound = Container.Get<SoundService>();
            yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.BATTLE_FIELD));

            yield return LoadResources();

            SetupView((JsonCollection)response.result);
        }

        /// <summary>
        /// Both texture requests run in parallel, and the returned coroutine ends once all of them
        /// finish.
        /// </summary>
        private Coroutine LoadResources() {
            ParallelRequest parallelRequest = new ParallelRequest();
            PushLoadModelTextures(parallelRequest);

            return parallelRequest.RequestWait();
        }

        private void PushLoadModelTextures(ParallelRequest request) {
            String path = ImageHelper.GetChara3DPath(_leader, "idle", "enemy");
            // Dictionary.Add throws on a duplicate key, so each key is filled once per page load.
            request.LoadExternal<PaletteImageTexture>(path, (path1, paletteImageTexture) => _modelTextures.Add("idle", paletteImageTexture));

            path = ImageHelper.GetChara3DPath(_leader, "run", "enemy");
            request.LoadExternal<PaletteImageTexture>(path, (path1, paletteImageTexture) => _modelTextures.Add("run", paletteImageTexture));
        }

        private void SetupView(JsonCollection areas) {
            view.homeButton.onClick.AddListener(OnClickHome);
            SetupAreaButtons(areas);
            SetupLeaderUnit();
        }

        private void OnClickHome() {
            dispatcher.MoveAction<MypageAction>();
        }

        private void SetupAreaButtons(JsonCollection areas) {
			foreach (JsonObject area in areas) {
                SetupAreaButton((JsonDictionary)area);
            }
        }
        
        private void SetupAreaButton(JsonDictionary area) {
            // Every area_id from the server must be a key in areaButtonsMap, or the lookup throws.
            BattlefieldTop.BattlefieldAreaButton button = view.areaButtonsMap[(String)area["area_id"]];
            button.interactable = !(Boolean)area["locked"];
            // Locked areas never show the new badge.
            button.isNew = button.interactable && (Boolean)area["new"];
            // Each listener captures its own area row, which becomes the detail popup's argument.
            button.onClick.AddListener(() => OnClickArea(area));
        }

        private void OnClickArea(JsonDictionary area) {
            // A new detail popup is opened on each click. OnEnter is subscribed once the popup has
            // been added, because GetAction needs the instance.
            BattlefieldAreaDetailAction.Args args = new BattlefieldAreaDetailAction.Args(_canEnter, _roundCount, area, _leader, _modelTextures);
            dispatcher.AddPopupAction<BattlefieldAreaDetailAction>(args, (OnAddedActionDelegate)((_) => {
                dispatcher.GetAction<BattlefieldAreaDetailAction>().EnterEvent += OnEnter;
            }));
        }

        private void OnEnter(JsonDictionary level) {
            view.unit.Play("run");
			Brirezo.Sound.Voice voice = Container.Get<SoundService>().Voice;
			voice.LoadVoice(new int[] {
				(int)_leader.cardId
			}, new string[] {
				this.m_voiceKey
			}, delegate {
				// The voice plays only in the load callback, once loading has completed.
				voice.Play((int)_leader.cardId, this.m_voiceKey, true);
			});
			InitializeSpecialVoice();
			dispatcher.MoveAction<BattlefieldMapAction>(new BattlefieldMapAction.Args((Int32)level["chapter_id"],
                                                                                       (Int32)level["level"],
                                                                                       0));
		}

        ///<summary>领导者迷宫动画</summary>
		private void SetupLeaderUnit() {
            view.unit.Initialize(_leader, _modelTextures);
            view.unit.Play("idle");
        }

		/// <summary>
		/// Clears the special voice flag for each key in this fixed list, then saves the settings
		/// once after the loop.
		/// </summary>
		private void InitializeSpecialVoice()
		{
			List<string> list = new List<string>();
			list.Add("10239001");
			list.Add("10449001");
			list.Add("10639001");
			list.Add("10749001");
			list.Add("10850006");
			list.Add("10850007");
			list.Add("10340008");
			foreach (string current in list)
			{
				this.engine.userSettings.setIsPlaySpecialVoice(current, false);
			}
			this.engine.userSettings.Save();
		}

        private void OnViewAdd() {
            // View.Awake hid map and areas, so they are shown here before being animated. The map
            // fades in over 0.3 s while rising 20 units over 0.5 s. The areas fade in after a 0.5
            // s delay, once the map has settled.
            Container.Get<SoundService>().Bgm.Play("battlefield");
            view.map.SetActive(true);
            view.areas.SetActive(true);
            iTween.FadeFrom(view.map, iTween.Hash("alpha", 0, "easeType", "linear", "time", 0.3f));
            iTween.MoveFrom(view.map, iTween.Hash("y", view.map.transform.position.y - 20f, "easetype", "linear", "time", 0.5f));
            iTween.FadeFrom(view.areas, iTween.Hash("alpha", 0, "easeType", "linear", "time", 0.3f, "delay", 0.5f));
        }

        private void OnViewRemove() {
        }
    }
}
