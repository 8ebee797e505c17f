/*
 * Holds the scene references that GachaResultAction fills and drives: the three action buttons,
 * the card stat texts, the fairy LWF player and message window, and the feather objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.UI;


namespace Brirezo.Views
{
	public class GachaResultView : Brirezo.Core.View
	{
		public Button itemAdoptButton;
		public Button moreAdoptButton;
		public Button endButton;

		public MypageBackground background;
		public Text cardCount;

		public ImageLazyLoader icon;
		public Text honorName;
		public Text cardName;
		public Text jobName;
		public JobIcon jobIcon;
		public JobRankStars jobRankStars;
		public NumericText hp;
		public NumericText attack;
		public NumericText defence;
		public NumericText mattack;
		public NumericText mdefence;
		public Text description;
		public PaletteImage model;
		public CompanyBg companyBg;
		public GameObject  messageWindow;


		public Text message;

		public LWFPlayer lwfPlayer;
		/// <summary>
		/// Activated only when a bonus is present; FeatherImage receives the silver feather sprite
		/// picked by the bonus quantity.
		/// </summary>
		public GameObject Feather;
		public UnityEngine.UI.Image FeatherImage;
		public LWFPX lwfpx_feather_start;
		public LWFPX lwfpx_feather_loop;
		
	}
}
