/*
 * Display object that forwards frame control, child-instance lookup, visibility, blend mode and
 * alpha to the LWF player found under its game object. The player is located lazily and cached,
 * and each frame property or playback call goes through that player's current movie. Blend-mode
 * names arriving from the Sprite base setter are translated to LWF format constants before they
 * are applied.
 */
using UnityEngine;

namespace Brirezo.AS {
    [RequireComponent(typeof(Or.Display.SortingElement))]
    public class MovieClip : Sprite {
        private Or.UI.LWFPlayer m_player;

        /// <summary>
        /// Found with GetComponentInChildren on first access and cached; the search runs again only
        /// while the cached reference compares equal to null, which includes a destroyed component.
        /// </summary>
        public Or.UI.LWFPlayer player {
            get {
                if (m_player == null) {
                    m_player = GetComponentInChildren<Or.UI.LWFPlayer>();
                }
                return m_player;
            }
        }

        public int currentFrame {
            get {
                return player.currentMovie.currentFrame;
            }
        }

        public int totalFrames {
            get {
                return player.currentMovie.totalFrames;
            }
        }

        /// <summary>
        /// Resolves the key to its LWF string id first, then returns the instance registered under
        /// that id.
        /// </summary>
        public object this[string key] {
            get {
                var id = player.lwf.GetStringId(key);
                return player.lwf.GetInstance(id);
            }
        }

        public void Stop() {
            player.currentMovie.Stop();
        }

        public void GotoAndPlay(int frame) {
            player.currentMovie.GotoAndPlay(frame);
        }

        public void GotoAndStop(int frame) {
            player.currentMovie.GotoAndStop(frame);
        }

        protected override void OnSetVisible(bool value) {
            player.currentMovie.SetVisible(value);
        }

        protected override void OnSetBlendMode(string blendMode) {
            // Starts at the same value "normal" gets, so any name not listed in the switch is
            // applied as that value.
            var bm = LWF.Format.Constant.FORMAT_TYPE;
            switch (blendMode) {
                case "normal":
                    bm = LWF.Format.Constant.FORMAT_TYPE;
                    break;
                case "layer":
                    bm = LWF.Format.Constant.OPTION_USE_TEXTUREATLAS;
                    break;
                case "multiply":
                    bm = LWF.Format.Constant.BLEND_MODE_MULTIPLY;
                    break;
                case "screen":
                    bm = LWF.Format.Constant.BLEND_MODE_SCREEN;
                    break;
                case "lighten":
                    bm = LWF.Format.Constant.OPTION_USE_LUASCRIPT;
                    break;
                case "darken":
                    bm = LWF.Format.Constant.BLEND_MODE_DARKEN;
                    break;
                case "difference":
                    bm = LWF.Format.Constant.BLEND_MODE_DIFFERENCE;
                    break;
                case "add":
                    bm = LWF.Format.Constant.OPTION_USE_SCRIPT;
                    break;
                case "subtract":
                    bm = LWF.Format.Constant.BLEND_MODE_SUBTRACT;
                    break;
                case "invert":
                    bm = LWF.Format.Constant.BLEND_MODE_INVERT;
                    break;
                case "alpha":
                    bm = LWF.Format.Constant.OPTION_COMPRESSED;
                    break;
                case "erase":
                    bm = LWF.Format.Constant.BLEND_MODE_ERASE;
                    break;
                case "overlay":
                    bm = LWF.Format.Constant.BLEND_MODE_OVERLAY;
                    break;
                case "hardlight":
                    bm = LWF.Format.Constant.BLEND_MODE_HARDLIGHT;
                    break;
            }
            // The chosen constant is stored as an int on the cached player's current movie only;
            // other players under this object keep their blend mode.
            player.currentMovie.blendMode = (int)bm;
        }

        protected override void OnSetAlpha(float alpha) {
            // Unlike the other setters, alpha is applied to every LWFPlayer under this object, not
            // just the cached one.
            var players = GetComponentsInChildren<Or.UI.LWFPlayer>();
            foreach (var playerItem in players) {
                playerItem.currentMovie.alpha = alpha;
            }
        }
    }
}
