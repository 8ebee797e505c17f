/*
 * Runs a scripted tutorial as a queue of JSON commands fetched from the server. Start shows a
 * loading modal and requests the tutorial, and OnLoadTutorial stores the stage number and command
 * list, then calls Next. Next pops the front command and ExecuteCommand dispatches it by its
 * "command_type" to a handler. Many handlers call Next at once; the others resume it later from a
 * tween callback, a timer, an RPC reply, a movie callback, OnClick or OnCheckPoint. The two
 * waiting flags make sure OnClick and OnCheckPoint only advance the queue while their command is
 * pending, and EndEvent fires once Next finds the queue empty.
 */
using UnityEngine;
using UniRx;
using JsonObject = Or.Serialization.JsonDictionary;
using JsonCollection = Or.Serialization.JsonCollection;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Battle;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Views;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Brirezo.Components.UI;
using UniLinq;

namespace Brirezo.Tutorial
{
    public class ModalTutorial : MonoBehaviour
    {
        /// <summary>
        /// Both services are looked up in the DI container on every access rather than stored in a
        /// field.
        /// </summary>
        public Engine engine { get { return Or.DI.Container.Get<Engine> (); } }

        public ModalService modal { get { return Or.DI.Container.Get<ModalService> (); } }

        /// <summary>
        /// Scene references: the rayguard covers the screen and can leave a clickable hole, while
        /// the fairy, arrow and image are shown or hidden by their commands.
        /// </summary>
        public Rayguard rayguard;
        public TutorialFairy fairy;
        public GameObject arrow;
        public UnityEngine.UI.Image image;
        public ImageSelector imageSelector;

        /// <summary>
        /// Raised by OnEnd whenever Next is called with no commands left.
        /// </summary>
        event System.Action _endEvent;
        public event System.Action EndEvent {
            add { _endEvent += value; }
            remove { _endEvent -= value; }
        }

        private int _stage = 0;
        /// <summary>
        /// Parallel to _check_stage_count: entry i of this array is a stage number and entry i of
        /// _check_stage_count lists the click counts in that stage that are reported to the server.
        /// </summary>
        private int[] _stage_list = {1, 2000};
        private int[][] _check_stage_count = {new int[]{3, 5, 10, 11, 17, 23, 26, 30}, new int[]{1, 4, 14, 20, 25, 26, 32}};
        /// <summary>
        /// Counts handled clicks. It starts at 0 and is incremented before CheckTutorial, so the
        /// first click checks count 1. It is never reset.
        /// </summary>
        private int _stage_count;
        /// <summary>
        /// The remaining commands, consumed from the front by Next.
        /// </summary>
        private JsonCollection _commands;
        private bool _isInputWaiting;
        private bool _isCheckPointWaiting;

        void Awake ()
        {
            // OnClick is wired to the rayguard button. The image and arrow stay hidden until their
            // commands show them.
            rayguard.onClick.AddListener (OnClick);
            image.gameObject.SetActive (false);
            arrow.SetActive (false);
        }

        void Start ()
        {
            // The loading modal stays open until the server reply arrives in OnLoadTutorial.
            modal.OpenLoading ();
            engine.rpc.Call (
                Brirezo.Commands.Tutorial.EnterSp (),
                OnLoadTutorial
            );
        }

        void OnLoadTutorial (Or.Serialization.JsonObject result)
        {
            _stage = (int)result ["stage"];
            _commands = (JsonCollection)result ["commands"];
            modal.CloseLoading ();
            Next ();
        }


        public void OnClick ()
        {
            // Clicks while no click command is pending are ignored.
            if (_isInputWaiting)
            {
                _isInputWaiting = false;
                // Passing a zero rect closes the hole, so the whole screen is covered again.
                rayguard.UnsetThroughArea ();

                // ステージカウントアップ
                _stage_count++;

                // サーバチュートリアルの場合は通知する
                if (CheckTutorial())
                {
                    // The click report is sent without a callback, so Next runs without waiting
                    // for the server reply.
                    engine.rpc.Call (
                        Brirezo.Commands.Tutorial.Click(_stage, _stage_count)
                    );
                    modal.CloseLoading(false);
                }
                
                Next ();
            }
        }

        /// <summary>
        /// Decides whether the current click is reported. If the stage is not in _stage_list, every
        /// click is reported. Otherwise only the counts listed for it are reported. For example, in
        /// stage 2000 count 4 gives true and count 5 gives false, while in stage 7 every count
        /// gives true.
        /// </summary>
        private bool CheckTutorial()
        {
            int index = System.Array.IndexOf(_stage_list, _stage);
            if (index > -1)
            {
                if (System.Array.IndexOf(_check_stage_count[index], _stage_count) > -1)
                {
                    // サーバチュートリアル
                    return true;
                }
                else
                {
                    // クライアントチュートリアル
                    return false;
                }
            }
            else
            {
                // サーバチュートリアル
                return true;
            }
        }

        /// <summary>
        /// Called from outside this class. It only advances the queue while a checkpoint command is
        /// pending, and other calls do nothing.
        /// </summary>
        public void OnCheckPoint ()
        {
            if (_isCheckPointWaiting)
            {
                _isCheckPointWaiting = false;
                Next ();
            }
        }

        /// <summary>
        /// The command is removed before it runs, so a handler that calls Next moves on to the
        /// following command. A run of handlers that advance at once nests Next calls on the stack.
        /// </summary>
        void Next ()
        {
            if (_commands.Count == 0)
            {
                OnEnd ();
                return;
            }
            JsonObject command = (JsonObject)_commands [0];
            _commands.RemoveAt (0);
            ExecuteCommand (command);
            return;
        }

        void OnEnd ()
        {
            if (_endEvent != null)
            {
                _endEvent ();
            }
        }

        void ExecuteCommand (JsonObject command)
        {
            // The map is rebuilt on every call. A command_type missing from it makes the indexer
            // throw KeyNotFoundException, and the queue stops.
            var ExecuteCommands = new Dictionary<string, System.Action<JsonObject>> () {
                { "focus", ExecuteCommandFocus },
                { "click", ExecuteCommandClick },
                { "image", ExecuteCommandImage },
                { "talk", ExecuteCommandTalk },
                { "arrow", ExecuteCommandArrow },
                { "wait", ExecuteCommandWait },
                { "checkpoint", ExecuteCommandCheckPoint },
                { "close", ExecuteCommandClose },
                { "view", ExecuteCommandView },
                { "quest", ExecuteCommandQuest },
                { "resume", ExecuteCommandResume },
                { "movie", ExecuteCommandMovie },
                { "complete", ExecuteCommandComplete },
				{ "cover", ExecuteCommandCover },
            };
            ExecuteCommands [(string)command ["command_type"]] (command);
        }

        void ExecuteCommandFocus (JsonObject command)
        {
            // Shows or hides the whole rayguard GameObject.
            rayguard.SetActive ((bool)command ["focus"]);
            Next ();
        }

        /// <summary>
        /// Leaves the queue waiting for OnClick. With coordinates, only the given rectangle is left
        /// uncovered and the rayguard's own button is disabled. Without them, the rayguard button
        /// itself is clickable.
        /// </summary>
        void ExecuteCommandClick (JsonObject command)
        {
            _isInputWaiting = true;
            if (command.ContainsKey ("x"))
            {
                rayguard.SetThroughArea (new Rect ((int)command ["x"], (int)command ["y"], (int)command ["width"], (int)command ["height"]));
                rayguard.interactable = false;
            } else
            {
                rayguard.interactable = true;
            }
            modal.CloseLoading (false);
        }

        void ExecuteCommandImage (JsonObject command)
        {
            fairy.gameObject.SetActive (false);

            // With no image name, the image is hidden and the queue continues at once.
            if (!command.ContainsKey ("image_name"))
            {
                image.gameObject.SetActive (false);
                Next ();
                return;
            }
            
            imageSelector.selectedKey = (string)command ["image_name"];
            // The size is taken from the sprite that the selector has just switched to.
            image.SetNativeSize ();
            image.gameObject.SetActive (true);
            // iTween calls the method named by its string on the target, so renaming
            // OnCompletedImageFadeIn would stop the queue after the fade.
            iTween.FadeFrom(image.gameObject, iTween.Hash (
                "alpha", 0,
                "easeType", "linear",
                "time", 0.1f, // この時間のあとにイベント発火
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnCompletedImageFadeIn" //ここののメソッドが呼ばれる
                
            ));
        }

        void OnCompletedImageFadeIn()
        {
            Next ();
        }


        /// <summary>
        /// If SetFairy reports that the fairy was already visible in the same place, the text
        /// changes without a fade.
        /// </summary>
        void ExecuteCommandTalk (JsonObject command)
        {
            image.gameObject.SetActive (false);
            if (SetFairy (command))
            {
                StartFairyFadeIn ();
            } else
            {
                Next ();
            }
        }

        /// <summary>
        /// The face and text are always updated first. The return value is true only when the fairy
        /// was hidden or moved, which exact float comparison decides.
        /// </summary>
        bool SetFairy (JsonObject command)
        {
            var pos = fairy.transform.position;

            fairy.faceName = (string)command ["face_name"];
            fairy.message = (string)command ["text"];

            if (fairy.gameObject.activeSelf && pos.x == (float)command ["x"] && pos.y == (float)command ["y"])
            {
                return false;
            }
            fairy.gameObject.SetActive (true);
            pos.x = (float)command ["x"];
            pos.y = (float)command ["y"];
            fairy.transform.position = pos;
            return true;
        }

        void StartFairyFadeIn ()
        {
            iTween.FadeFrom(fairy.gameObject, iTween.Hash (
                "alpha", 0,
                "easeType", "linear",
                "time", 0.1f,
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnCompletedFairyFadeIn"
            ));
        }

        void OnCompletedFairyFadeIn ()
        {
            Next ();
        }

        void ExecuteCommandArrow (JsonObject command)
        {
            // With no angle, the arrow is hidden. Otherwise it is rotated about z and moved in
            // world units.
            if (!command.ContainsKey ("angle"))
            {
                arrow.SetActive (false);
                Next ();
                return;
            }
            SetArrow ((int)command ["angle"], (int)command ["x"], (int)command ["y"]);
            Next ();
        }

        void SetArrow (int angle, int x, int y)
        {
            arrow.SetActive (true);
            var rot = arrow.transform.eulerAngles;
            var pos = arrow.transform.position;
            rot.z = angle;
            pos.x = x;
            pos.y = y;
            arrow.transform.eulerAngles = rot;
            arrow.transform.position = pos;
        }

        void ExecuteCommandWait (JsonObject command)
        {
            // The time is given in milliseconds; for example, 1500 becomes 1.5 seconds.
            var time = ((int)command ["time"]) * 0.001f;
            Observable.Timer (TimeSpan.FromSeconds (time))
                .Subscribe (_ => {
                    Next ();
                });
        }

        /// <summary>
        /// Does not call Next. The queue resumes only when OnCheckPoint is called.
        /// </summary>
        void ExecuteCommandCheckPoint (JsonObject command)
        {
            _isCheckPointWaiting = true;
        }

        void ExecuteCommandClose (JsonObject command)
        {
            modal.CloseTop ();
            // Waits a fixed 0.2 seconds after closing the top modal before continuing.
            Observable.Timer (TimeSpan.FromSeconds (0.2f))
                .Subscribe (_ => {
                    Next ();
                });
        }

        void ExecuteCommandView (JsonObject command)
        {
            var view_name = (string)command ["view_name"];
            // Only "mypage" is recognised. A null or unknown view name just continues.
            var screens = new Dictionary<string, int> (1) {
                { "mypage", 0 },
            };
            int value;
            if(view_name != null && screens.TryGetValue(view_name, out value))
            {
                switch(value)
                {
                    case 0:
                    engine.dispatcher.MoveAction<Brirezo.Views.MypageAction> ();
                    break;
                }
            }
            Next ();
        }

        void ExecuteCommandQuest (JsonObject command)
        {
            // Loads the special stages of the given chapter, and the reply continues in
            // OnLoadTutorialStages.
            engine.rpc.Call (
                Brirezo.Commands.Quest.SpecialStages ((int)command ["chapter"]),
                (Or.Serialization.JsonObject a) => {
                    OnLoadTutorialStages (command, (JsonCollection)a);
                }
            );
            modal.OpenLoading ();
        }

        void OnLoadTutorialStages (JsonObject command, JsonCollection stages)
        {
            modal.CloseLoading (false);
            // Picks the stage whose stage_id matches the command's stage so that its quest_name
            // can be read.
            var args = (JsonObject)stages.First (a => (int)a ["stage_id"] == (int)command ["stage"]);
            // Deserializing "{}" gives an empty object that is then filled with the battle
            // arguments, including deck index 0.
            var hash = (JsonObject)Json.Deserialize ("{}");
            hash.AddObject ("quest_kind", "special");
            hash.AddObject ("chapter_id", command ["chapter"]);
            hash.AddObject ("stage_id", command ["stage"]);
            hash.AddObject ("deck_index", 0);
            hash.AddObject ("quest_name", args ["quest_name"]);
            engine.dispatcher.MoveAction<BattleBootstrapAction> (new Brirezo.Views.BattleBootstrapAction.Args (hash));
            // The queue continues right after the battle transition is requested, so the next
            // command runs during that transition.
            Next ();
        }

        void ExecuteCommandResume (JsonObject command)
        {
            // Uses whatever BattleEngine is active in the scene.
            FindObjectOfType<BattleEngine> ().ResumeTutorial ();
            Next ();
        }

        void ExecuteCommandMovie (JsonObject command)
        {
            string filename = String.Empty;
            if(engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE)
            {
                // iOS用ムービーのみ対象　move/iOS/ファイル名-i.mp4
                filename = FileNameHelper.GetiOSMovie((string)command["file_name"]);
            } else {
                filename = (string)command ["file_name"];
            }
            // Next runs from the movie's completion callback, and can_skip is passed on unchanged.
            var args = new MovieAction.Args (
               filename,
               (bool)command ["can_skip"],
               () => {
                    Next ();
                }
            );
            engine.dispatcher.MoveAction<MovieAction> (args);
        }

        void ExecuteCommandComplete (JsonObject command)
        {
            // Reports completion of the stage given by the server, and OnComplete continues the
            // queue after the reply.
            engine.rpc.Call (
                Brirezo.Commands.Tutorial.Complete (_stage),
                OnComplete
            );
            modal.OpenLoading ();
        }

        void OnComplete (Or.Serialization.JsonObject result)
        {
            modal.CloseLoading (false);
            Next ();
        }

        void ExecuteCommandCover (JsonObject command)
        {
            // Sets the alpha of every rayguard image.
            rayguard.SetAlpha((float)command["alpha"]);
            Next ();
        }
    }


}
