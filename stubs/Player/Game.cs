// The start: does the Unity player's part for this project and no more. It places the scene
// objects that Brirezo.Core.Engine looks up (with the project's real classes), runs the frame
// loop of the Unity stand-in, prints the screen (the open views with their texts, toggles, fields
// and buttons) and acts on the screen as a person would (click, type).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Headless
{
    public static class Game
    {
        /// <summary>The scene of the game: one object per class, Dispatcher beside Engine (they
        /// share the engine's messages).</summary>
        static readonly Type[] SceneObjects =
        {
            typeof(MimeTia.UICamera), typeof(EventSystem), typeof(Or.Net.HttpRequester), typeof(Brirezo.Sound.SoundLoader),
            typeof(Brirezo.Services.AssetLoadService), typeof(Brirezo.Services.ParallelLoadService), typeof(Brirezo.Services.RpcService),
            typeof(Brirezo.Services.UserService), typeof(Brirezo.Services.ModalService), typeof(Brirezo.Services.RenderService),
            typeof(Brirezo.Services.InspectionService), typeof(Brirezo.Services.TorvatraServiceProvider), typeof(Brirezo.Services.MagicShopService),
            typeof(Brirezo.Services.WebViewService), typeof(Brirezo.Services.ErrorService), typeof(Brirezo.Services.SpriteCacheService),
            typeof(Brirezo.Services.MetapsService), typeof(Brirezo.Services.AdjustService),
        };

        /// <summary>Loads the scene: every object is built first, then all wake together.</summary>
        public static void Boot()
        {
            FrameLoop.Reset();
            // BRIREZO_PORT moves the server stand-in (see stubs/Server) and, here, the settings that point at it.
            var port = Environment.GetEnvironmentVariable("BRIREZO_PORT");
            if (!string.IsNullOrEmpty(port))
            {
                var g = Brirezo.Services.ConfigService.instance.general;
                foreach (var f in typeof(Brirezo.Configs.General).GetFields())
                    if (f.FieldType == typeof(string) && !f.IsInitOnly && ((string)f.GetValue(g)).Contains("127.0.0.1:18080"))
                        f.SetValue(g, ((string)f.GetValue(g)).Replace("127.0.0.1:18080", "127.0.0.1:" + port));
            }
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            var engine = Player.Place(typeof(Brirezo.Core.Engine), scene.transform);
            engine.AddComponent<Brirezo.Core.Dispatcher>();
            foreach (var t in SceneObjects)
            {
                var go = Player.Place(t, scene.transform);
                // The cameras these render with sit on their own objects in the scene.
                if (t == typeof(MimeTia.UICamera) || t == typeof(Brirezo.Services.RenderService)) go.AddComponent<Camera>();
            }
            scene.SetActive(true);
        }

        /// <summary>Runs frames until the screen has stayed the same for a second and a half of
        /// game time with no request in flight, no screen change under way and no loading overlay
        /// open, or until the time runs out. A clock counting down (h:mm:ss) does not count as a change.</summary>
        public static void Settle(float seconds = 30f)
        {
            string last = null;
            float since = Time.time;
            FrameLoop.RunUntil(() =>
            {
                var now = System.Text.RegularExpressions.Regex.Replace(Screen(), @"\d+:\d\d:\d\d", "h:mm:ss");
                if (now != last || Busy) { last = now; since = Time.time; }
                return Time.time - since > 1.5f;
            }, seconds);
        }

        static bool Busy
        {
            get
            {
                var http = Or.Net.HttpRequester.instance;
                var dispatcher = Or.DI.Container.Get<Brirezo.Core.Dispatcher>();
                return (http != null && http.requestCount > 0) || (dispatcher != null && dispatcher.reserved)
                    || UnityEngine.Object.FindObjectOfType<Brirezo.Components.UI.ModalLoading>() != null
                    || InputOff;
            }
        }

        // The game has turned input off (the EventSystem is disabled) once it has started.
        static bool InputOff { get { return Or.DI.Container.Get<Brirezo.Core.Engine>() != null && EventSystem.current == null; } }

        // Looks at an object's components without asking for one (a blank object would take on
        // any component it is asked for).
        static T Part<T>(GameObject go) where T : class { return go.GetComponents<Component>().OfType<T>().FirstOrDefault(); }

        /// <summary>The action of every open view, the newest last.</summary>
        public static List<Brirezo.Core.Action> OpenActions()
        {
            return Views().Select(v => Part<Brirezo.Core.Action>(v.gameObject)).Where(a => a != null).ToList();
        }

        static IEnumerable<Component> Sections()
        {
            int hidden = LayerMask.NameToLayer("Ignore");
            var container = GameObject.Find("Views");
            if (container != null)
                foreach (Transform t in container.transform)
                    if (t.gameObject.activeInHierarchy && t.gameObject.layer != hidden && Part<Brirezo.Core.View>(t.gameObject) != null)
                        yield return Part<Brirezo.Core.View>(t.gameObject);
            var modal = UnityEngine.Object.FindObjectOfType<Brirezo.Services.ModalService>();
            if (modal != null)
                foreach (Transform t in modal.transform)
                    if (t.gameObject.activeInHierarchy) yield return t;
        }

        static IEnumerable<Brirezo.Core.View> Views() { return Sections().OfType<Brirezo.Core.View>(); }

        /// <summary>The buttons, toggles and fields that can be touched, in the order printed: those
        /// of views behind a popup's overlay are covered.</summary>
        public static List<GameObject> Controls()
        {
            var list = new List<GameObject>();
            var web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            var loading = UnityEngine.Object.FindObjectOfType<Brirezo.Components.UI.ModalLoading>();
            foreach (var s in Sections())
                if (!Covered(s, web, loading))
                    foreach (var go in Walk(s.gameObject))
                        if (IsControl(go)) list.Add(go);
            return list;
        }

        // A view lying below the open web view (which fills the screen), below the overlay that
        // ModalService puts under the top popup, or below its loading overlay (which lies over every
        // view and over the modal parts opened before it).
        static bool Covered(Component section, WebViewObject web, Brirezo.Components.UI.ModalLoading loading)
        {
            if (web != null) return true;
            var parent = section.transform.parent;
            if (loading != null && parent != null && (parent.name == "Views" || parent == loading.transform.parent && section.transform.GetSiblingIndex() < loading.transform.GetSiblingIndex())) return true;
            if (parent == null || parent.name != "Views") return false;
            for (int i = section.transform.GetSiblingIndex() + 1; i < parent.childCount; i++)
            {
                var t = parent.GetChild(i);
                if (t.gameObject.activeInHierarchy && Part<Brirezo.Core.View>(t.gameObject) == null && t.name.Contains("Overlayer")) return true;
            }
            return false;
        }

        static bool IsControl(GameObject go)
        {
            // A part that reacts to a finger lifted on it (e.g. a cell of the deck grid) is touchable too,
            // but not an animation's player, which takes every touch that lands on it.
            return go.GetComponents<Component>().Any(c => c is InputField || c is IPointerClickHandler || c is IPointerUpHandler && !(c is LWFObject));
        }

        static IEnumerable<GameObject> Walk(GameObject root)
        {
            if (!root.activeInHierarchy) yield break;
            yield return root;
            foreach (Transform t in root.transform)
                foreach (var g in Walk(t.gameObject)) yield return g;
        }

        /// <summary>The screen as text.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            int n = 0;
            var web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            var loading = UnityEngine.Object.FindObjectOfType<Brirezo.Components.UI.ModalLoading>();
            foreach (var s in Sections())
            {
                var action = Part<Brirezo.Core.Action>(s.gameObject);
                bool covered = Covered(s, web, loading);
                sb.Append("== ").Append(s.name).Append(action != null ? " (" + action.GetType().Name + ")" : "").Append(covered ? (web != null ? " (behind the web view)" : " (behind a popup)") : "").Append('\n');
                foreach (var go in Walk(s.gameObject))
                {
                    var text = Part<Text>(go);
                    if (!covered && IsControl(go))
                    {
                        n++;
                        var field = Part<InputField>(go);
                        var toggle = Part<Toggle>(go);
                        var sel = Part<Selectable>(go);
                        string label = field != null ? "field \"" + field.text + "\""
                            : toggle != null ? "toggle " + (toggle.isOn ? "[x]" : "[ ]")
                            : "button";
                        var caption = go.GetComponentsInChildren<Text>().Select(t => t.text).FirstOrDefault(t => !string.IsNullOrEmpty(t));
                        sb.Append("  [").Append(n).Append("] ").Append(label).Append(' ').Append(go.name);
                        if (field == null && caption != null) sb.Append(" \"").Append(Line(caption)).Append('"');
                        if (sel != null && !sel.IsInteractable()) sb.Append(" (disabled)");
                        sb.Append('\n');
                    }
                    else if (text != null && !string.IsNullOrEmpty(text.text))
                        sb.Append("  ").Append(go.name).Append(": ").Append(Line(text.text)).Append('\n');
                }
            }
            // Buttons and toggles drawn by OnGUI (the test screens), clicked by their label.
            if (GUI.drawn.Count > 0)
            {
                sb.Append("== GUI\n");
                foreach (var label in GUI.drawn) sb.Append("  [gui] ").Append(label).Append('\n');
            }
            // The page of the open web view is not drawn; its messages are sent with FromPage.
            if (web != null) sb.Append("== WebView ").Append(web.url).Append('\n');
            if (InputOff) sb.Append("(input is off)\n");
            return sb.ToString();
        }

        static string Line(string s) { return s.Replace("\r", "").Replace("\n", " / "); }

        /// <summary>Taps the control with this number as a finger would on a device: pointer enter,
        /// down, up, click and, as the finger lifts, exit. Returns false when there is no such
        /// control or input is off.</summary>
        public static bool Click(int number)
        {
            var controls = Controls();
            if (number < 1 || number > controls.Count || EventSystem.current == null) return false;
            var go = controls[number - 1];
            var data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerEnter = go };
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            return true;
        }

        /// <summary>Types into the field with this number and ends the edit.</summary>
        public static bool Type(int number, string text)
        {
            var controls = Controls();
            if (number < 1 || number > controls.Count || EventSystem.current == null) return false;
            var field = Part<InputField>(controls[number - 1]);
            if (field == null) return false;
            field.Type(text);
            return true;
        }

        /// <summary>Clicks the OnGUI button or toggle with this label (on the next OnGUI). Returns
        /// false when the last frame drew no such control.</summary>
        public static bool ClickGui(string label)
        {
            if (!GUI.drawn.Contains(label)) return false;
            GUI.Click(label);
            return true;
        }

        /// <summary>Sends this message from the open web view's page to the game, as the page does when
        /// it calls into it (e.g. "OnCloseWebView" closes the web view). Returns false when none is open.</summary>
        public static bool FromPage(string message)
        {
            var web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            if (web == null) return false;
            web.CallFromPage(message);
            return true;
        }

        /// <summary>The number of the first control whose name (or caption) is this.</summary>
        public static int Find(string name)
        {
            var controls = Controls();
            for (int i = 0; i < controls.Count; i++)
            {
                var go = controls[i];
                if (go.name == name || go.GetComponentsInChildren<Text>().Any(t => t.text == name)) return i + 1;
            }
            return 0;
        }
    }
}
