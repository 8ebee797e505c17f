/*
 * Supplies UIColorMatrix with the attached UI Image as its graphic and a color matrix shader
 * loaded from Resources. Both are fetched lazily, and the shader sits in a static field so one
 * load serves every instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
  [RequireComponent(typeof(UnityEngine.UI.Image))]
  public class ImageColorMatrix : UIColorMatrix
  {
    UnityEngine.UI.Image _image;
    static Shader _colorMatrixShader;

    override protected UnityEngine.UI.Graphic graphicComponent
    {
      get {
        if (_image == null) {
          _image = GetComponent<UnityEngine.UI.Image>();
        }
        return _image;
      }
    }

    override protected Shader colorMatrixShader
    {
      get {
        if (_colorMatrixShader == null) {
          _colorMatrixShader = Resources.Load<Shader>("shaders/UI-ColorMatrix");
        }
        return _colorMatrixShader;
      }
    }
  }
}
