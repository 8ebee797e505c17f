/*
 * Supplies the Text graphic and a font color-matrix shader to UIColorMatrix, whose Awake builds
 * the material from them. The Text is cached per instance. The shader is static, so it is loaded
 * from Resources once and shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
	[RequireComponent(typeof(Text))]
	public class TextColorMatrix : UIColorMatrix
	{
		protected override Graphic graphicComponent
		{
			get
			{
				if (_text == null)
				{
					_text = GetComponent<Text>();
				}
				return _text;
			}
		}

		protected override Shader colorMatrixShader
		{
			get
			{
				if (_colorMatrixShader == null)
				{
					_colorMatrixShader = Resources.Load<Shader>("shaders/UI-ColorMatrixFont");
				}
				return _colorMatrixShader;
			}
		}

		private Text _text;
		private static Shader _colorMatrixShader;
	}
}
