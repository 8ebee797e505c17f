/*
 * Holds references for the Christmas event top screen: header, balloon buttons, the tree-present
 * display, an Erudoraido component, a message image selector and two LWF players for tree
 * animation.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Views.Event2015Xmas;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015XmasView : Brirezo.Core.View
    {
        public PopupHeader header;

        //気球ボタン群
        public Button howToButton;
        public Button territoryButton;
        public Button questButton;
        public Button girlPresentButton;

        /// <summary>
        /// TreePresents hides itself unless the server data marks a present.
        /// </summary>
        public TreePresents treePresents;
        public Erudoraido erudoraido;

        //ビスメッセージ用画像
        public ImageSelector bress;

        //アニメーション用
        public LWFPlayer treeBasePlayer;
        public LWFPlayer effectTreePlayer;
    }
}
