/*
 * Fills a transmigration confirmation panel from one card's JSON record and reports presses of its
 * decide button through ClickDecideButtonEvent. Start must run before SetCard: it wires the
 * button, disables it, and caches the default colours of the money and item texts. SetCard
 * restores those colours when the player can afford a cost. SetCard writes every label, icon, star
 * row and the stat table, turns costs the player cannot meet red, and enables the button only when
 * both the money and the item needs are met. Show and Hide change only the CanvasGroup alpha.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Transmigration
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TransmigrationStatusPanel : MonoBehaviour
    {
        CanvasGroup m_group = null;
        /// <summary>
        /// Looks the CanvasGroup up once and caches it; RequireComponent guarantees the object has
        /// one.
        /// </summary>
        public CanvasGroup group
        {
            get
            {
                if (m_group != null)
                {
                    return m_group;
                }
                return m_group = GetComponent<CanvasGroup>();
            }
        }

        public UnityEngine.UI.Image faceIcon = null;
        public Text honorNameText = null;
        public Text cardNameText = null;
        public Text assignNameText = null;
        public Text jobNameText = null;
        public JobIcon jobIcon = null;
        public JobRankStars jobRankStars = null;
        public NumericText needMoneyText = null;
        public UnityEngine.UI.Image needItemIcon = null;
        public Text needItemText = null;

        public PaletteImage unitImage = null;
        public UnitParams unitParams = null;

        public Button decideButton = null;

        public Sprite[] CareerImages = null;
        public UnityEngine.UI.Image PrevCareerImage = null;
        public UnityEngine.UI.Image NextCareerImage = null;

        public event Action ClickDecideButtonEvent;

        Color m_needMoneyTextDefaultColor;
        Color m_needItemTextDefaultColor;

        public void Start()
        {
            decideButton.OnClickAsObservable().Subscribe(_ => {
                ClickDecideButtonEvent();
            });
            // Stays off until SetCard finds that both money and items suffice.
            decideButton.interactable = false;

            // If SetCard runs before these are cached, an affordable cost is drawn in
            // default(Color), which is fully transparent.
            m_needMoneyTextDefaultColor = needMoneyText.color;
            m_needItemTextDefaultColor = needItemText.color;
        }

		public void SetCard(JsonDictionary raw)
		{
            // Asks Unity to release assets that are no longer referenced before this card's images
            // are loaded.
            Resources.UnloadUnusedAssets();

            // 画像
            faceIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)raw["card_id"]));

            // 称号
            var honorName = (string)raw["honor_name"];
            if (!string.IsNullOrEmpty(honorName))
            {
                honorNameText.text = honorName;
                honorNameText.gameObject.SetActive(true);
            }
            else
            {
                honorNameText.gameObject.SetActive(false);
            }

            // 名前
            cardNameText.text = (string)raw["fullname"];

            // 配置
            string layoutName = string.Empty;
            // deck_index is zero-based and wins over assigned, so index 0 shows 第1部隊. A card with
            // no deck_index shows 施設 when assigned and an empty label otherwise.
            if (raw.ContainsKey("deck_index"))
            {
                layoutName = $"第{(int)raw["deck_index"] + 1}部隊";
            }
            else if ((bool)raw["assigned"])
            {
                layoutName = "施設";
            }
            assignNameText.text = layoutName;

            // 職業
            var job = Container.Get<MasterService>()
                .Get<Queries.Jobs>()
                .Get((int)raw["job_id"], (int)raw["job_rank"]);
            jobNameText.text = job.jobName;

            // 職種画像
            jobIcon.Initialize((int)raw["job_id"]);

            // 職ランク
            jobRankStars.Refresh((int)raw["job_rank"], (int)raw["max_job_rank"]);

            var userRes = Container.Get<UserService>().resource;

            // 必要金額
            var needMoney = (int)raw["transmigration_cost"];
            needMoneyText.number = needMoney;

            // Example: a cost of 500 with 400 money makes the text red, and later keeps the decide
            // button disabled.
            var hasEnoughMoney = userRes.money >= needMoney;
            needMoneyText.color = !hasEnoughMoney ? Color.red : m_needMoneyTextDefaultColor;

            // 必要アイテム
            var needItems = (JsonCollection)raw["transmigration_need_items"];
            // Only the first required item is shown, so the collection must hold at least one
            // entry.
            var needItem = (JsonDictionary)needItems[0];
            needItemIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetItemIconPath((int)needItem["image_id"]));

            var needQuantity = (int)needItem["quantity"];
            var hasQuantity = (int)needItem["has_quantity"];
            // Shows the required count before the held count: quantity 3 with 1 held reads 3/1 and
            // turns red.
            needItemText.text = $"{needItem["quantity"]}/{needItem["has_quantity"]}";

            var hasEnoughItem = hasQuantity >= needQuantity;
            needItemText.color = !hasEnoughItem ? Color.red : m_needItemTextDefaultColor;

            //　可決ボタン
            decideButton.interactable = hasEnoughMoney && hasEnoughItem;

            // 画像をロードする直前に透明にして表示する
            unitImage.image.color = new Color(1, 1, 1, 0);
            // Loading begins at Request(). The callback swaps in the texture, so the image stays
            // invisible until the load finishes.
            var l = new ParallelRequest();
            l.LoadExternal<PaletteImageTexture>(ImageHelper.GetChara3DPath(raw, "idle", "enemy"), (path, asset) =>
            {
                unitImage.paletteImageTexture = asset;
                // ロードした直後はリビルドが走るのでそれの終わりを待ってから表示する
                unitImage.image.color = new Color(1, 1, 1, 1);
            });
            l.Request();

            // CareerImages needs at least transmigration_count + 2 entries: a count of 1 reads
            // indices 1 and 2 for the current and next career.
            var transmigrationCount = (int)raw["transmigration_count"];
            PrevCareerImage.sprite = CareerImages[transmigrationCount];
            NextCareerImage.sprite = CareerImages[transmigrationCount + 1];

            unitParams.Initialize(raw);
        }

        public void Show()
        {
            group.alpha = 1;
        }

        public void Hide()
        {
            group.alpha = 0;
        }
    }
}
