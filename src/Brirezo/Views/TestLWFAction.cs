/*
 * Provides a debug screen for browsing LWF animations. On load it fetches a battle background
 * sprite, then an immediate-mode GUI lists the view's LWF file names. Picking a file replaces the
 * current player and lists that file's inner movie linkage names, and any of those can be attached
 * to the player. One toggle hides the lists and another sets whether newly made players anchor at
 * the top left.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using Brirezo.Core;
    using Brirezo.Services;
    using Or.DI;
    using Or.UI;
    using UnityEngine;
    using LWF;

    public class TestLWFAction : Action<TestLWFView>
    {
        /// <summary>
        /// Stays null until a file is picked, and the second list is drawn only once it is set.
        /// </summary>
        private string[] m_innerMovieNames;

        private LWFPlayer m_player;
        /// <summary>
        /// Holds the movie attached last, which is detached from the player's root before another
        /// is attached.
        /// </summary>
        private Movie m_movie;

        /// <summary>
        /// Is read only when a player is made, so toggling it affects the next file picked and not
        /// the player already shown.
        /// </summary>
        private bool m_lefttop = false;
        private bool m_visible = true;
        private Vector2 m_scrollPosition1 = Vector2.zero;
        private Vector2 m_scrollPosition2 = Vector2.zero;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var loader = Container.Get<AssetLoadService>();

            // The background's bundle is fetched first: the asset is only read from a loaded bundle.
            yield return new ParallelRequest().LoadIndex().LoadBundleAsync("BattleBg/forest_01").RequestWait();

            // Formats the path as BattleBg/forest_01/forest_01.png, and the callback assigns the
            // sprite to the view's background once it arrives.
            loader.LoadBundleAssetAsync<Sprite>(
                string.Format("BattleBg/{0}/{0}.png", "forest_01"),
                (path, asset) => {
                    this.view.background.sprite = asset;
                },
                true);

            yield break;
        }

        private void OnGUI()
        {
            // Lays the GUI out for a 1056x594 design size and stretches it to the real screen.
            AutoResize(1056, 594);

            // Draws a backing box behind the two toggles in the 200-pixel strip at the top right.
            GUI.Box(new Rect(856, 0, 200, 80), string.Empty);

            m_visible = GUI.Toggle(new Rect(856, 0, 200, 40), m_visible, "UI表示");
            m_lefttop = GUI.Toggle(new Rect(856, 40, 200, 40), m_lefttop, "左上を基点にする");

            if ( ! m_visible)
            {
                return;
            }

            // Gives each entry 44 units of content height, a 40-high button plus a 4-unit gap. For
            // example, 10 files give 440, so the 280-high view scrolls.
            m_scrollPosition1 = GUI.BeginScrollView(
                new Rect(0, 0, 220, 280),
                m_scrollPosition1,
                new Rect(0, 0, 100, this.view.lwfFileNames.Length * 44));

            for (var i = 0; i < this.view.lwfFileNames.Length; ++i)
            {
                var lwfFileName = this.view.lwfFileNames[i];

                if (GUI.Button(new Rect(0, i * 44, 200, 40), lwfFileName))
                {
                    // Destroys the previous player's GameObject so only one player exists at a
                    // time.
                    if (m_player != null)
                    {
                        UnityEngine.Object.Destroy(m_player.gameObject);
                    }

                    var player = Make(lwfFileName);
                    player.transform.SetParent(this.view.transform);
                    player.gameObject.layer = this.view.gameObject.layer;

                    m_player = player;
                    m_innerMovieNames = LWFPlayer.GetMovieLinkageNames(GetPath(lwfFileName));
                }
            }

            GUI.EndScrollView();

            if (m_innerMovieNames == null)
            {
                return;
            }

            // Places the second list below the first, with the 280-high first list plus an 18-unit
            // gap.
            m_scrollPosition2 = GUI.BeginScrollView(
                new Rect(0, 298, 220, 280),
                m_scrollPosition2,
                new Rect(0, 0, 100, m_innerMovieNames.Length * 44));

            for (var i = 0; i < m_innerMovieNames.Length; ++i)
            {
                var name = m_innerMovieNames[i];

                if (GUI.Button(new Rect(0, i * 44, 200, 40), name))
                {
                    if (m_movie != null)
                    {
                        m_player.lwf._root.DetachMovie(m_movie);
                    }

                    m_movie = m_player.AttachMovie(name, null);
                }
            }

            GUI.EndScrollView();
        }

        /// <summary>
        /// Builds a bare GameObject on the "UI" sorting layer with an LWF player loaded from the
        /// file's path, using the current lefttop toggle.
        /// </summary>
        private LWFPlayer Make(string filename)
        {
            var go = new GameObject("LWFPlayer");
            var sortingElement = go.AddComponent<Or.Display.SortingElement>();
            sortingElement.sortingLayerName = "UI";

            var lwfPlayer = go.AddComponent<LWFPlayer>();
            lwfPlayer.lefttop = m_lefttop;
            lwfPlayer.Load(GetPath(filename));

            return lwfPlayer;
        }

        private static string GetPath(string filename)
        {
            // Builds a path such as lwf/hero.lwfdata/hero for the name "hero".
            return string.Format("lwf/{0}.lwfdata/{0}", filename);
        }

        public static void AutoResize(int screenWidth, int screenHeight)
        {
            // Computes a per-axis ratio of the real screen to the design size. For example, a
            // 2112x1188 screen gives 2 and 2, which doubles every GUI rect.
            var resizeRatio = new Vector2(
                (float)Screen.width / (float)screenWidth,
                (float)Screen.height / (float)screenHeight);

            // 画面サイズに合わせてスケールを調整
            GUI.matrix = Matrix4x4.TRS(
                Vector3.zero,
                Quaternion.identity,
                new Vector3(resizeRatio.x, resizeRatio.y, 1));
        }
    }
}
