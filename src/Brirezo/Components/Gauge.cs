/*
 * Gauge marked obsolete that pushes a fill ratio, a number and a level into its UI. Each property
 * setter stores its value and calls Validate. Validate updates the text, calls the CalcGaugeValue
 * hook that subclasses override to size the fill, picks the fill sprite and writes the level. In
 * the editor, OnValidate also copies width and height into the LayoutElement's minimum size.
 */
using System;
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	[Obsolete]
	[RequireComponent(typeof(LayoutElement))]
	public class Gauge : MonoBehaviour
	{

        [Range(0f, 1f)]
		[SerializeField]
		private float m_gaugeValue;
		[SerializeField]
		private int m_textValue;

        [SerializeField]
        private int m_textLvValue;

		public float width;
		public float height;

		public NumericText textUI;
		public RectTransform gaugeMaskUI;
		public RectTransform gaugeValueUI;

        public Text lv;

        public Sprite gaugeMaxSprite;
        public Sprite gaugeSprite;

		public float gaugeValue
		{
			get
			{
				return m_gaugeValue;
			}
			set
			{
				m_gaugeValue = value;
				Validate();
			}
		}

		public int textValue
		{
			get
			{
				return m_textValue;
			}
			set
			{
				m_textValue = value;
				Validate();
			}
		}

        public int textLvValue
        {
            get
            {
                return m_textLvValue;
            }
            set
            {
                m_textLvValue = value;
                Validate();
            }
        }

        private void Validate()
		{
			// テキスト
			if (textUI != null)
			{
				textUI.number = textValue;
			}
			// ゲージ
			if (gaugeValueUI != null && gaugeMaskUI != null)
			{
				CalcGaugeValue(gaugeValue);
                //MVP以上
                if(m_gaugeValue >= 1f && m_textLvValue != 99 && m_textLvValue != 90)
                {
                    gaugeValueUI.gameObject.GetComponent<UnityEngine.UI.Image>().sprite = gaugeMaxSprite;
                }
                else
                {
                    gaugeValueUI.gameObject.GetComponent<UnityEngine.UI.Image>().sprite = gaugeSprite;
                }

			}
            //レベル欄
            if (lv != null)
            {
                lv.text = m_textLvValue.ToString();
            }
		}

		protected virtual void CalcGaugeValue(float value)
		{
		}

		private void OnValidate()
		{
			var layout = GetComponent<LayoutElement>();
            //NOTE 編集するために隠しフラグ外す
			layout.hideFlags = HideFlags.None;
			layout.minWidth = width;
			layout.minHeight = height;
			Validate();
		}
	}
}
