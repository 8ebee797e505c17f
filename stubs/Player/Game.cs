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
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            var engine = Player.Place(typeof(Brirezo.Core.Engine), scene.transform);
            engine.AddComponent<Brirezo.Core.Dispatcher>();
            foreach (var t in SceneObjects)
            {
                var go = Player.Place(t, scene.transform);
                if (t == typeof(MimeTia.UICamera)) go.AddComponent<Camera>();
            }
            scene.SetActive(true);
        }

        /// <summary>Runs frames until the screen has not changed for half a second and no request
        /// is in flight, or until the time runs out.</summary>
        public static void Settle(float seconds = 20f)
        {
            string last = null;
            float since = Time.realtimeSinceStartup;
            FrameLoop.RunUntil(() =>
            {
                var now = Screen();
                if (now != last || Busy) { last = now; since = Time.realtimeSinceStartup; }
                return Time.realtimeSinceStartup - since > 0.5f;
            }, seconds);
        }

        static bool Busy
        {
            get { var http = Or.Net.HttpRequester.instance; return http != null && http.requestCount > 0; }
        }

        /// <summary>The action of every open view, the newest last.</summary>
        public static List<Brirezo.Core.Action> OpenActions()
        {
            return Views().Select(v => v.GetComponent<Brirezo.Core.Action>()).Where(a => a != null).ToList();
        }

        static IEnumerable<Component> Sections()
        {
            int hidden = LayerMask.NameToLayer("Ignore");
            var container = GameObject.Find("Views");
            if (container != null)
                foreach (Transform t in container.transform)
                    if (t.gameObject.activeInHierarchy && t.gameObject.layer != hidden && t.GetComponent<Brirezo.Core.View>() != null)
                        yield return t.GetComponent<Brirezo.Core.View>();
            var modal = UnityEngine.Object.FindObjectOfType<Brirezo.Services.ModalService>();
            if (modal != null)
                foreach (Transform t in modal.transform)
                    if (t.gameObject.activeInHierarchy) yield return t;
        }

        static IEnumerable<Brirezo.Core.View> Views() { return Sections().OfType<Brirezo.Core.View>(); }

        /// <summary>The buttons, toggles and fields on the screen, in the order printed.</summary>
        public static List<GameObject> Controls()
        {
            var list = new List<GameObject>();
            foreach (var s in Sections())
                foreach (var go in Walk(s.gameObject))
                    if (IsControl(go)) list.Add(go);
            return list;
        }

        static bool IsControl(GameObject go)
        {
            return go.GetComponent<InputField>() != null || go.GetComponents<Component>().Any(c => c is IPointerClickHandler || c is IPointerDownHandler);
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
            foreach (var s in Sections())
            {
                var action = s.GetComponent<Brirezo.Core.Action>();
                sb.Append("== ").Append(s.name).Append(action != null ? " (" + action.GetType().Name + ")" : "").Append('\n');
                foreach (var go in Walk(s.gameObject))
                {
                    var text = go.GetComponent<Text>();
                    if (IsControl(go))
                    {
                        n++;
                        var field = go.GetComponent<InputField>();
                        var toggle = go.GetComponent<Toggle>();
                        var sel = go.GetComponent<Selectable>();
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
            var engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
            if (engine != null && EventSystem.current == null) sb.Append("(input is off)\n");
            return sb.ToString();
        }

        static string Line(string s) { return s.Replace("\r", "").Replace("\n", " / "); }

        /// <summary>Taps the control with this number: pointer down, up and click, as a finger
        /// would. Returns false when there is no such control or input is off.</summary>
        public static bool Click(int number)
        {
            var controls = Controls();
            if (number < 1 || number > controls.Count || EventSystem.current == null) return false;
            var go = controls[number - 1];
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            return true;
        }

        /// <summary>Types into the field with this number and ends the edit.</summary>
        public static bool Type(int number, string text)
        {
            var controls = Controls();
            if (number < 1 || number > controls.Count || EventSystem.current == null) return false;
            var field = controls[number - 1].GetComponent<InputField>();
            if (field == null) return false;
            field.Type(text);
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
