/*
 * Runs the gacha envelope picker: it fetches the drawn cards from the server, builds one envelope
 * per card, and lets the player select one and confirm it before moving on to the get screen. The
 * card list in _envelopesData is the single source for several arrays (_iconSprites,
 * _modelTextures, _envelopes) that share its indices. Loading runs in a fixed order: card data,
 * then the confirm action, then icons, then Setup, because each later step reads what the earlier
 * one stored. When the server allows a redraw, a separate mode swaps in redraw effects, hides the
 * fairy, and rebuilds the envelopes after the redraw call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or;
using Or.Serialization;
using Or.UI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Queries;
using Brirezo.Types;
using Brirezo.Views.Gacha;
using Brirezo.Helpers;
using DI = Or.DI;

namespace Brirezo.Views
{
		public class GachaSelectAction : Brirezo.Core.Action<GachaSelectView>
		{
				/// <summary>
				/// Card records from the server; their order fixes the index used by every parallel
				/// array below.
				/// </summary>
				private JsonCollection _envelopesData;

				private Sprite[] _iconSprites;

				private PaletteImageTexture[] _modelTextures;

				private GameObject[] _envelopes;

				/// <summary>
				/// Index of the selected envelope, or -1 when none is selected; SetupEnvelopes
				/// resets it to -1.
				/// </summary>
				private int _selectedIndex;

				private LWF.Movie _fairy;

				/// <summary>
				/// Becomes true after the first confirm popup, so the v005 voice plays only once.
				/// </summary>
				private bool m_opened;

				private bool m_isFairy = true;

				/// <summary>
				/// Redraw mode flag; the shown code only ever sets it to true, when the server
				/// response has can_redraw.
				/// </summary>
				private bool m_gacha_redraw;

				/// <summary>
				/// Keeps the redraw assets, voices and button listener from being set up again when
				/// LoadAction1 reruns after a redraw.
				/// </summary>
				private bool m_isSetRedraw;

				/// <summary>
				/// Gates envelope clicks and the redraw button until the last envelope has finished
				/// its entry animation.
				/// </summary>
				private bool m_isEnvelopeEnd;

				/// <summary>
				/// Special envelope image names collected from the card data; entries are only ever
				/// added, so names persist across redraws.
				/// </summary>
				private List<string> m_specialEnvelopeNames = new List<string> ();

				//初めからの初期位置を憶える
				private Vector3 m_startBalloonPosition;

				/// <summary>
				/// Order matters: icons and Setup read _envelopesData, which LoadAction1 fills, and
				/// setUpItems looks up the confirm action that LoadAction2 registers.
				/// </summary>
				protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
				{
						TutorialService tutorial = DI.Container.Get<TutorialService> ();

						if (!tutorial.already) {
								var sound = DI.Container.Get<SoundService> ();

								yield return StartCoroutine (sound.InitializeBGM (SoundService.BGM_Iitialize_params.GACHA));
						}

						yield return StartCoroutine (LoadAction1 ());
						yield return StartCoroutine (LoadAction2 ());
						yield return StartCoroutine (LoadAction3 ());

						Setup ();

						// Captured once, after Setup, so MoveBalloon can reset the balloon to this
						// spot before applying any horizontal shift.
						m_startBalloonPosition = view.balloon.transform.position;
				}

				/// <summary>
				/// Loads each special envelope bundle one at a time, waiting on each, so the
				/// synchronous sprite loads in MakeEnvelope happen only after these requests have
				/// finished.
				/// </summary>
				private IEnumerator loadAssetImages ()
				{
						if (m_specialEnvelopeNames != null && m_specialEnvelopeNames.Count > 0) {
								foreach (var s in m_specialEnvelopeNames) {
										var req = new ParallelRequest ();
										req.LoadIndex ();
										req.LoadBundleAsync ("SpecialEnvelopes/" + s + "/", null, false);
										req.Request ();
										while (!req.isDone) {
												yield return null;
										}
								}
						}
				}

				/// <summary>
				/// Adds the name at once when the list is empty; otherwise it adds the name and
				/// stops at the first stored non-empty entry that differs, and adds nothing if
				/// every stored entry is empty or equal.
				/// </summary>
				private void addImageName (string _name)
				{
						if (m_specialEnvelopeNames != null) {
								if (m_specialEnvelopeNames.Count > 0) {
										foreach (string str in m_specialEnvelopeNames) {
												if (str != null && str != string.Empty) {
														if (str == _name) {
																continue;
														} else {
																m_specialEnvelopeNames.Add (_name);
																// Breaking right after Add keeps the foreach from
																// advancing over a list it has just modified, which
																// List enumeration rejects.
																break;
														}
												}
										}
								} else {
										m_specialEnvelopeNames.Add (_name);
								}
						}
				}

				private IEnumerator LoadAction1 ()
				{
						// The fairy starts hidden; StartShowFairy makes it visible later.
						_fairy = view.lwfPlayer ["fairyAnime"];
						_fairy.SetVisible (false);

						RpcService.Response response = engine.rpc.ObtainResponse ();
						yield return engine.rpc.CallWait (Brirezo.Commands.Gacha.GetDrawnInfo (), response);

						if ((response.result != null)) {
								if (_envelopesData != null) {
										_envelopesData = null;
								}

								_envelopesData = (JsonCollection)response.result ["cards"];

								_envelopesData.ForEach ((JsonObject envelope) => {
										JsonDictionary envelope_data = (JsonDictionary)envelope;
										if (envelope_data.ContainsKey ("image_name")) {
												var envelope_jsonObj = envelope_data ["image_name"];
												if (envelope_jsonObj != null && envelope_jsonObj.ToString () != string.Empty) {
														addImageName ((string)envelope_jsonObj);
												}
										}
								});

								//スペシャルガチャ封筒の画像を先読みしておく
								if (m_specialEnvelopeNames != null && m_specialEnvelopeNames.Count > 0) {
										yield return StartCoroutine (loadAssetImages ());
								}

								// A fresh array of nulls; OnEnvelopeClickedAction treats a null
								// slot as not yet loaded and triggers LoadAction4 on demand.
								_modelTextures = null;
								_modelTextures = new PaletteImageTexture[_envelopesData.Count];

								if ((bool)response.result ["can_redraw"]) {
										// Also runs on every redraw, because RedrawLoadAction
										// calls LoadAction1 again; the flag stops a second
										// listener from being added to redrawButton.
										if (!m_isSetRedraw) {
												var req = new ParallelRequest ();
												req.LoadIndex ();
												req.LoadBundleAsync ("LwfdatasEvent/16083101");
												req.Request ();
												while (!req.isDone) {
														yield return null;
												}

												var sound = DI.Container.Get<SoundService> ();

												yield return sound.Voice.LoadFairyVoiceWait(new string[] { "v015", "v016" });

												view.lwfpxFirstEF.Init ();

												view.backGround.setBGImage (GachaBG.BGs.GACHA_REDRAW);

												m_gacha_redraw = true;
												view.redrawButton.gameObject.SetActive (true);
												view.redrawButton.onClick.AddListener (OnClickReDraw);
												// Stays disabled until OnEnvelopeEndEnter sees the
												// last envelope finish entering.
												RedrawButtonInteractable (false);

												m_isSetRedraw = true;
										}
								} else {
										// Without a redraw, the normal fairy voices are loaded and
										// the redraw button is hidden.
										DI.Container.Get<SoundService> ().Bgm.PlayMypageBGM ();

										var sound = DI.Container.Get<SoundService> ();

										yield return sound.Voice.LoadFairyVoiceWait(new string[] { "v002", "v004", "v005" });

										view.redrawButton.gameObject.SetActive (false);
								}
						}
				}
		
				private IEnumerator LoadAction2 ()
				{
						yield return dispatcher.AddActionWait<GachaSelectConfirmAction> ();
				}
		
				private IEnumerator LoadAction3 ()
				{
						yield return LoadPushIcon ();
				}

				private IEnumerator LoadAction4 ()
				{
						yield return LoadModelTextures ();
				}

				/// <summary>
				/// Works only after every envelope has entered; it disables the button at once so
				/// repeated taps cannot start overlapping redraws.
				/// </summary>
				private void OnClickReDraw ()
				{
						if (!m_isEnvelopeEnd)
								return;

						if (m_gacha_redraw) {
								m_isEnvelopeEnd = false;
								RedrawButtonInteractable (m_isEnvelopeEnd);

								StartCoroutine (redraw ());

								PlayVoiceFairyEndressNext ();
						}
				}

				/// <summary>
				/// Hides the balloon of the old selection, then rebuilds the envelopes only from
				/// inside the RPC callback, after the server has answered.
				/// </summary>
				private IEnumerator redraw ()
				{
						view.balloon.gameObject.SetActive (false);
		
						RpcCommand command = null;
						command = Brirezo.Commands.Gacha.Redraw ();
						engine.rpc.Call (command, (JsonObject r) => {
								RedrawLoadActionInit ();
						});

						yield break;
				}
		
				private void RedrawLoadActionInit ()
				{
						StartCoroutine (RedrawLoadAction ());
				}
		
				/// <summary>
				/// Refetches cards, slides the old envelopes off screen, builds the new ones, then
				/// reloads icons; setUpItems is not rerun, so OnAccept stays subscribed only once.
				/// </summary>
				private IEnumerator RedrawLoadAction ()
				{
						yield return StartCoroutine (LoadAction1 ());
						yield return StartCoroutine (ClearEnvelopes ());

						SetupEnvelopes ();
						yield return StartCoroutine (LoadAction3 ());
				}

				/// <summary>
				/// Each helper queues loads into one ParallelRequest and returns a Coroutine for
				/// the caller to yield on until everything has loaded.
				/// </summary>
				private Coroutine LoadPushIcon ()
				{
						ParallelRequest request = new ParallelRequest ();
						PushLoadIconSprites (request);
						return request.RequestWait ();
				}

				private Coroutine LoadModelTextures ()
				{
						ParallelRequest request = new ParallelRequest ();
						PushLoadModelTextures (request);
						return request.RequestWait ();
				}
		
				/// <summary>
				/// Queues icon and model loads together in a single request.
				/// </summary>
				private Coroutine LoadResources ()
				{
						ParallelRequest request = new ParallelRequest ();
						PushLoadIconSprites (request);
						PushLoadModelTextures (request);
						return request.RequestWait ();
				}
		
				/// <summary>
				/// Each call allocates a new array, dropping earlier sprites; IndexOf puts each
				/// callback's result in the slot matching its card, whatever order the loads finish
				/// in.
				/// </summary>
				private void PushLoadIconSprites (ParallelRequest request)
				{
						_iconSprites = new Sprite[_envelopesData.Count];
						_envelopesData.ForEach ((JsonObject envelope) => {
								int index = _envelopesData.IndexOf (envelope);
								string path = ImageHelper.GetCharaIconPath ((int)envelope ["card_id"]);
								request.LoadBundleAssetAsync<Sprite> (path, (string loadedPath, Sprite sprite) => {
										_iconSprites [index] = sprite;
								});
						});
				}
		
				/// <summary>
				/// Same scheme as the icons, but for 3D model textures with the idle pose; it
				/// replaces the whole array, so every slot is reloaded.
				/// </summary>
				private void PushLoadModelTextures (ParallelRequest request)
				{
						_modelTextures = new PaletteImageTexture[_envelopesData.Count];
						_envelopesData.ForEach ((JsonObject envelope) => {
								int index = _envelopesData.IndexOf (envelope);
								string path = ImageHelper.GetChara3DPath ((JsonDictionary)envelope, "idle", "enemy");
								request.LoadExternal<PaletteImageTexture> (path, (string loadedPath, PaletteImageTexture paletteImageTexture) => {
										_modelTextures [index] = paletteImageTexture;
								});
						});
				}
		
				/// <summary>
				/// In redraw mode the envelopes and effects are set up only after the intro popup
				/// closes; in normal mode they are set up right away.
				/// </summary>
				private void Setup ()
				{
						if (m_gacha_redraw) {
								DI.Container.Get<SoundService> ().Bgm.Stop ();

								var _id = "movie";
								if (_id != string.Empty) {
								EndressGacha_EF1_PopupAction.Args args2 = new EndressGacha_EF1_PopupAction.Args ("sp_endless_envelope", _id, true, 0.8f);
										dispatcher.AddPopupAction<EndressGacha_EF1_PopupAction> (args2, null, (result) => {
												setUpItems ();
												DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.EVENT16083101_SPARK_3, true);
												view.lwfpxBG.Init ();

												// Sets the black screen overlay to transparent
												// white, so it no longer covers the scene.
												view.BlackScreen.color = new Color (1, 1, 1, 0);

												view.lwfpxFirstEF.PlayStopInit (string.Empty);
										});
								}
						} else {
								view.BlackScreen.color = new Color (1, 1, 1, 0);
								setUpItems ();
						}
				}

				/// <summary>
				/// Runs once per view load, which keeps the AcceptEvent subscription from being
				/// added more than once.
				/// </summary>
				private void setUpItems ()
				{
						SetupEnvelopes ();

						// Tutorial stage 1 takes precedence over redraw mode and leaves m_isFairy
						// at its default of true, so the v002 voice still plays.
						if (DI.Container.Get<TutorialService> ().currentStage == 1) {
								SetupWithTutorial ();
						} else if (m_gacha_redraw == true) {
								m_isFairy = false;
								view.FairyLayer.SetActive (false);
						} else {
								m_isFairy = true;
								SetupFairy ();
						}

						dispatcher.GetAction<GachaSelectConfirmAction> ().AcceptEvent += OnAccept;

						DI.Container.Get<TutorialService> ().OnCheckPoint ();

						PlayVoiceFairy ("v002");
				}

				/// <summary>
				/// Plays only while the fairy is in use and an id is given; the current voice is
				/// stopped first so lines do not overlap.
				/// </summary>
				private void PlayVoiceFairy (string _idStr = "")
				{
						if ((m_isFairy) && (_idStr != string.Empty)) {
								DI.Container.Get<SoundService> ().Voice.Stop ();
								DI.Container.Get<SoundService> ().Voice.PlayFairy (_idStr, true);
						}
				}

				/// <summary>
				/// Redraw-mode voice: Random.Range(0, 100) returns 0 to 99, so values 80 to 99
				/// (20%) choose v015 and 0 to 79 (80%) choose v016.
				/// </summary>
				private void PlayVoiceFairyEndressNext ()
				{
						if (!m_isFairy) {
								int value = UnityEngine.Random.Range (0, 100);
								string _idStr = "v016";
								if (value >= 80) {
										_idStr = "v015";
								}

								DI.Container.Get<SoundService> ().Voice.Stop ();
								DI.Container.Get<SoundService> ().Voice.PlayFairy (_idStr, true);
						}
				}
		
				/// <summary>
				/// Each frame the first envelope moves right by 32 + addSpeed, where addSpeed grows
				/// by 1 up to 62, so steps go 33, 34, … and hold at 94; after 10 frames it has
				/// moved 320 + 55 = 375 units.
				/// </summary>
				private IEnumerator ClearEnvelopes ()
				{
						bool isAnimation = true;

						DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.GACHA_RESUME_DROPDOWN, true);

						float addSpeed = 0;
						float addSpeedLimit = 62;
						while (isAnimation == true) {
								addSpeed++;
								if (addSpeed >= addSpeedLimit) {
										addSpeed = addSpeedLimit;
								}

								for (int i = 0; i < _envelopes.Length; i++) {
										//最初だけ初期位置から動き始める
										if (i == 0) {
												_envelopes [0].transform.position = new Vector3 (_envelopes [0].transform.position.x + (32 + addSpeed), _envelopes [0].transform.position.y, _envelopes [0].transform.position.z);
										}

										//封筒を詰める
										if (i > 0) {
												var ep = _envelopes [i].transform.position;
												if (ep.x <= _envelopes [i - 1].transform.position.x) {
														_envelopes [i].transform.position = _envelopes [i - 1].transform.position;
												}
										}
								}

								//一定位置まで行くとアニメーションを止めて破棄
								if (_envelopes [0].transform.position.x > 800) {
										isAnimation = false;
								}

								yield return null;
						}

						if (_envelopes != null) {
								for (int i = 0; i < _envelopes.Length; i++) {
										Destroy (_envelopes [i].gameObject);
								}
								_envelopes = null;
						}

						DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.EVENT16083101_SPARK_4, true);
				}
		
				/// <summary>
				/// Rebuilding the envelopes clears the selection, because the old indices no longer
				/// refer to the same cards.
				/// </summary>
				private void SetupEnvelopes ()
				{
						_envelopes = MakeEnvelopes ();
						_selectedIndex = -1;

						if (m_gacha_redraw) {
								GameObject obj = Instantiate (view.lwfpxButtonEF_Obj);
								obj.transform.SetParent (view.lwfefTrans);
								obj.GetComponentInChildren<RectTransform> ().anchoredPosition3D = Vector3.zero;
								var lwfpx = obj.GetComponent<LWFPX> ();
								lwfpx.Init ();
								lwfpx.PlayStopInit (string.Empty);
						}
				}
		
				/// <summary>
				/// Builds from the last index down to the first, but entry delays are index * 0.1
				/// s, so with 5 cards the entries start at 0, 0.1, 0.2, 0.3 and 0.4 s, left to
				/// right.
				/// </summary>
				private GameObject[] MakeEnvelopes ()
				{
						GameObject[] buf = new GameObject[_envelopesData.Count];
						for (int i = _envelopesData.Count - 1; i >= 0; i--) {
								DI.Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.GACHA_RESUME_DROPDOWN, true);
								buf [i] = MakeEnvelope (_envelopesData [i], i, _envelopesData.Count);
						}
						return buf;
				}
		
				private GameObject MakeEnvelope (JsonObject envelopeData, int index, int max)
				{
						GameObject envelope = null;

						//封筒の画像切り替え
						envelope = Instantiate (view.Envelope);

						//G指定されているかどうか
						bool srare = false;
						string _image_name = string.Empty;

						//標準封筒
						Sprite front = null;
						//標準封筒（裏）
						Sprite back = null;

						// Sprite priority: a listed special image name, then extra == 1, then
						// rarity of 3 or more, then the standard envelope; index 0 is the front
						// and 1 the back.
						if (envelopeData.dictionary.ContainsKey ("image_name") && m_specialEnvelopeNames != null && m_specialEnvelopeNames.Count > 0) {
								_image_name = (string)envelopeData ["image_name"];

								foreach (string str in m_specialEnvelopeNames) {
										if (_image_name == str) {
											srare = true;
										}
								}
						}

						if (srare) {
								string path1 = ImageHelper.GetSpecialEnvelopesImagePath (_image_name, 1);
								AssetLoadService assetService1 = DI.Container.Get<AssetLoadService> ();
								front = assetService1.LoadBundleAsset<Sprite> (path1);

								string path2 = ImageHelper.GetSpecialEnvelopesImagePath (_image_name, 2);
								AssetLoadService assetService2 = DI.Container.Get<AssetLoadService> ();
								back = assetService2.LoadBundleAsset<Sprite> (path2);
						} else if (envelopeData.dictionary.ContainsKey ("extra") && (int)envelopeData ["extra"] == 1) {
								front = view.spr_EnvelopeEx [0];
								back = view.spr_EnvelopeEx [1];
						} else if ((int)envelopeData ["rarity"] >= 3) {
								//燭台グリーン封筒
								front = view.spr_EnvelopeRich [0];
								back = view.spr_EnvelopeRich [1];
						} else {
								//燭台無し標準茶色封筒
								front = view.spr_Envelope [0];
								back = view.spr_Envelope [1];
						}
						// "new" must be present in each card record, since it is cast to bool
						// without a key check.
						envelope.GetComponent<Envelope> ().Initialize (front, back);

						envelope.transform.SetParent (view.envelopes.transform);
						envelope.transform.localPosition = CalcEnvelopePosition (index, max);

						envelope.GetComponent<Envelope> ().isNew = (bool)envelopeData ["new"];

						if (m_gacha_redraw) {
								envelope.GetComponent<Envelope> ().RedrawEnter (index * 0.1f);
						} else {
								envelope.GetComponent<Envelope> ().Enter (index * 0.1f);
						}
						// The click listener is attached only when this event fires, so envelopes
						// cannot be clicked while they are still entering.
						envelope.GetComponent<Envelope> ().EndEnter += OnEnvelopeEndEnter;
						return envelope;
				}
		
				/// <summary>
				/// Normal mode spaces envelopes one third of the rect width apart and centres them:
				/// width 900 with 5 cards gives width 1200, start -600 and x = -600, -300, 0, 300,
				/// 600. Redraw mode starts at -390 with 0.6 of that spacing: -390, -210, -30, 150,
				/// 330.
				/// </summary>
				private Vector3 CalcEnvelopePosition (int index, int max)
				{
						Rect rt = view.envelopes.GetComponent<RectTransform> ().rect;
						float width = (rt.xMax - rt.xMin) / 3 * (max - 1);

						//開始位置の調整
						float startPosX = 0;
						float x = 0;
						if (m_gacha_redraw) {
								startPosX = -390;
								// The index != 0 check avoids 0 / 0 when there is only one card,
								// since width is then 0 and max - 1 is 0.
								x = ((index != 0 ? width / (max - 1) * index : 0) * 0.6f);
						} else {
								startPosX = -width / 2;
						x = (index != 0 ? width / (max - 1) * index : 0);
						}

						return new Vector3 (x + startPosX, 0, 0);
				}

				private void OnEnvelopeEndEnter (GameObject envelope)
				{
						int index = Array.IndexOf (_envelopes, envelope);
						envelope.GetComponent<Button> ().onClick.AddListener (() => {
								OnEnvelopeClicked (envelope, index);
						});
						envelope.GetComponent<Envelope> ().EndEnter -= OnEnvelopeEndEnter;

						//全部出終わったときの処理
						if (index >= _envelopes.Length - 1) {
								m_isEnvelopeEnd = true;

								if (m_gacha_redraw) {
										RedrawButtonInteractable (m_isEnvelopeEnd);
										DI.Container.Get<SoundService> ().Bgm.Play ("story");
								}
						}
				}

				private void OnEnvelopeClicked (GameObject envelope, int index)
				{
						if (!m_isEnvelopeEnd)
								return;

						StopCoroutine ("OnEnvelopeClickedAction");
						StartCoroutine (OnEnvelopeClickedAction (envelope, index));
				}

				/// <summary>
				/// A first click selects an envelope and shows the balloon; a second click on the
				/// same one opens the confirm popup.
				/// </summary>
				private IEnumerator OnEnvelopeClickedAction (GameObject envelope, int index)
				{
						if (_selectedIndex == index) {
								//画像影響防止対応
								if (_modelTextures [index] == null) {
										DI.Container.Get<ModalService> ().OpenLoading ();

										yield return StartCoroutine (LoadAction4 ());
								}

								bool OpenLoad = true;
								while (OpenLoad) {
										//画像のPaletteImageチェック
										if (_modelTextures [index] != null) {
												OpenLoad = false;
										}

										yield return null;
								}

								GachaSelectConfirmAction confirm = dispatcher.GetAction<GachaSelectConfirmAction> ();
								confirm.Popup (_envelopesData [index], _iconSprites [index], _modelTextures [index]);

								if (!m_opened) {
										PlayVoiceFairy ("v005");

										m_opened = true;
								}

								// Closes the loading modal even when none was opened.
								DI.Container.Get<ModalService> ().CloseLoading ();
						} else {
								ChangeSelectEnvelope (envelope, index);

								OnEnvelopeClickedActionFinalize ();
						}
				}

				private void OnEnvelopeClickedActionFinalize ()
				{
						StopCoroutine ("OnEnvelopeClickedAction");
				}
		
				private void ChangeSelectEnvelope (GameObject envelope, int index)
				{
						UnselectCurrentEnvelope ();
						SelectEnvelope (envelope, index);
				}
		
				/// <summary>
				/// Redraw mode uses its own unselect animation; the index goes back to -1 to mean
				/// nothing is selected.
				/// </summary>
				private void UnselectCurrentEnvelope ()
				{
						if (0 <= _selectedIndex) {
								if (m_gacha_redraw) {
										_envelopes [_selectedIndex].GetComponent<Envelope> ().RedrawUnSelect ();
								} else {
										_envelopes [_selectedIndex].GetComponent<Envelope> ().Unselect ();
								}
								_selectedIndex = -1;
						}
				}
		
				private void SelectEnvelope (GameObject envelope, int index)
				{
						if (m_gacha_redraw) {
								envelope.GetComponent<Envelope> ().RedrawSelect ();
						} else {
								envelope.GetComponent<Envelope> ().Select ();
						}

						_selectedIndex = index;
			
						UpdateBalloon ();
				}
		
				private void UpdateBalloon ()
				{
						view.balloon.gameObject.SetActive (true);
						Balloon balloon = view.balloon.GetComponent<Balloon> ();
						MoveBalloon (balloon);
						setBalloonParams (balloon);
				}
		
				/// <summary>
				/// In redraw mode the cursor is hidden and the balloon is not moved. Otherwise,
				/// with more than 4 envelopes, an offset past ±230 shifts the balloon by the
				/// excess: envelope x 330 gives offset 290, overValue -60, so the balloon moves 60
				/// to the right.
				/// </summary>
				private void MoveBalloon (Balloon balloon)
				{
						if (m_gacha_redraw == true) {
								balloon.cursor.SetActive (false);
						} else {
								balloon.transform.position = m_startBalloonPosition;
								balloon.cursorPosition = (_envelopes [_selectedIndex].transform.position.x) - 40;
								
								if (_envelopes.Length > 4) {
										if (_envelopes [_selectedIndex].transform.position.x - 40 > 230) {
												float overValue = 230 - (_envelopes [_selectedIndex].transform.position.x - 40);
												var bal = m_startBalloonPosition;
												bal.x -= overValue;
												balloon.transform.position = bal;
										} else if (_envelopes [_selectedIndex].transform.position.x - 40 < -230) {
												balloon.cursorPosition = (_envelopes [_selectedIndex].transform.position.x) - 40;
												float overValue = -230 - (_envelopes [_selectedIndex].transform.position.x - 40);	
												var bal = m_startBalloonPosition;
												bal.x -= overValue;
												balloon.transform.position = bal;
										}
								}
						}
				}
		
				private void setBalloonParams (Balloon balloon)
				{
						JsonObject envelopeData = _envelopesData [_selectedIndex];

						balloon.icon.sprite = _iconSprites [_selectedIndex];

						// The honor label shows only when the key exists and holds a non-empty
						// string.
						if (envelopeData.dictionary.ContainsKey ("honor_code") == true && !string.IsNullOrEmpty ((string)envelopeData ["honor_code"])) {
								balloon.honorName.text = (string)envelopeData ["honor_code"];
								balloon.honorName.gameObject.SetActive (true);
						} else {
								balloon.honorName.gameObject.SetActive (false);
						}

						balloon.cardName.text = (string)envelopeData ["card_name"];
						balloon.jobIcon.Initialize ((int)envelopeData ["job_id"]);
						balloon.hp.number = (int)envelopeData ["max_hp"];
						balloon.attack.number = (int)envelopeData ["attack"];
						balloon.defence.number = (int)envelopeData ["defence"];
						balloon.mattack.number = (int)envelopeData ["mattack"];
						balloon.mdefence.number = (int)envelopeData ["mdefence"];
						balloon.jobRankStars.Refresh ((int)envelopeData ["base_job_rank"], (int)envelopeData ["max_job_rank"]);
						// The job name comes from the master Jobs row that matches both job_id and
						// base_job_rank.
						balloon.jobName.text = engine.master.Get<Jobs> ().rows.Find ((Job row) => row.jobId == (int)envelopeData ["job_id"] && row.jobRank == (int)envelopeData ["base_job_rank"]).jobName;
				}
		
				/// <summary>
				/// In the tutorial the message window stays hidden, and a single screen tap is
				/// passed to TutorialService, after which raycasts are turned off for that image.
				/// </summary>
				private void SetupWithTutorial ()
				{
						view.messageWindow.SetActive (false);

						view.fairyScreenButton.onClick.AddListener (() => {
								view.fairyScreenButton.GetComponent<Brirezo.Components.UI.Image> ().isRaycast = false;
								DI.Container.Get<TutorialService> ().OnClick ();
						});
				}

				private void SetupFairy ()
				{
						if (!m_isFairy)
								return;

						// The message window fades in from alpha 0 over 0.5 s after a 1 s delay,
						// while the fairy animation starts after 0.5 s.
						iTween.FadeFrom (view.messageWindow, iTween.Hash (
				"alpha", 0,
				"time", 0.5f,
				"delay", 1.0f
			));

						Observable.Timer (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
								StartShowFairy ();
						});
				}

				private void StartShowFairy ()
				{
						if (!m_isFairy)
								return;

						_fairy.GotoAndPlay ("showFromRight");
						Observable.Timer (TimeSpan.FromSeconds (0.1f)).Subscribe (_ => {
								_fairy.SetVisible (true);
						});

						// The fairy becomes tappable only when the LWF movie raises showEffectEnd,
						// so taps during the entrance are ignored.
						view.lwfPlayer.lwf.SetEventHandler ("showEffectEnd", (movie, button) => {
								view.fairyScreenButton.onClick.AddListener (OnClickFairy);
						});
				}
		
				/// <summary>
				/// Removes its own listener, so the hide sequence and the v004 voice run once.
				/// </summary>
				private void OnClickFairy ()
				{
						if (!m_isFairy)
								return;

						view.fairyScreenButton.onClick.RemoveListener (OnClickFairy);

						iTween.FadeTo (view.messageWindow, iTween.Hash ("alpha", 0, "time", 0.5f));
						_fairy.GotoAndPlay ("hideToRight");
						view.fairyScreenButton.GetComponent<Brirezo.Components.UI.Image> ().isRaycast = false;

						PlayVoiceFairy ("v004");
				}
		
				/// <summary>
				/// For users who have not yet rated the app, a card with rarity above 3 (strictly
				/// greater) flags the evaluation prompt before moving on to the get screen with the
				/// selected card.
				/// </summary>
				private void OnAccept (JsonObject envelope, Sprite iconSprite, PaletteImageTexture modelTexture)
				{
						if (!engine.userSettings.evaluated) {
								if ((int)envelope.dictionary ["rarity"] > 3) {
										engine.user.evaluationOpen = true;
										engine.user.evaluationType = Evaluation.GACHA;
								}
						}

						GachaGetAction.Args args = new GachaGetAction.Args (_selectedIndex, envelope, iconSprite, modelTexture, m_gacha_redraw);

						engine.dispatcher.MoveAction<GachaGetAction> (args);
				}

				private void RedrawButtonInteractable (bool _isInteractable)
				{
						view.redrawButton.interactable = _isInteractable;
				}
		
				private void OnViewRemove ()
				{
				}
		}
}
