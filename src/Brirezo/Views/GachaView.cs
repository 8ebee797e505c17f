/*
 * Holds the gacha screen's background component as a single inspector-assigned field and has no
 * behaviour of its own.
 */
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Or.Serialization;
using Brirezo.Types;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using DG.Tweening;
using Brirezo.Services;
using Brirezo.Models;
using Or.DI;

namespace Brirezo.Views {
	public class GachaView : Brirezo.Core.View {
		public MypageBackground background;	// 背景演出
	}
}
