using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Brirezo.Components.UI
{
	/// <summary>
	/// Base for UI graphics tinted by a 4x4 color matrix that a shader reads as _ColorMatrix.
	/// </summary>
	public abstract class UIColorMatrix : MonoBehaviour
	{
		#region インスペクタ
		
		[SerializeField]
		private ColorMatrixPreset _preset;
		
		#endregion
		
		#region プロパティ
		
		public ColorMatrixPreset colorMatrixPreset { set { colorMatrix = ColorMatrix.Preset(value); } }
		
		public Matrix4x4 colorMatrix { get { return _colorMatrix; } set { _colorMatrix = value; _colorMatrixSet = true; } }
		
		private Matrix4x4 _colorMatrix = ColorMatrix.normal;
		
		private bool _colorMatrixSet;
		
		#endregion
		
		protected abstract Graphic graphicComponent { get; }
		
		protected abstract Shader colorMatrixShader { get; }
		
		#region MonoBehaviorライフサイクル
		
		protected virtual void Awake()
		{
			// A matrix set by code before Awake is kept; otherwise the serialized preset applies.
			if (!_colorMatrixSet) colorMatrixPreset = _preset;
			// Each instance gets its own material, so setting the matrix on one graphic does not
			// tint others.
			var mat = new Material(colorMatrixShader);
			graphicComponent.material = mat;
			graphicComponent.materialForRendering.SetMatrix("_ColorMatrix", _colorMatrix);
		}
		protected virtual void Update()
		{
			// Pushed every frame, so changes to colorMatrix show without further calls.
			graphicComponent.materialForRendering.SetMatrix("_ColorMatrix", _colorMatrix);
		}
		protected virtual void OnValidate()
		{
			// Applies the inspector preset in the editor; at runtime Awake applies it unless
			// colorMatrix or colorMatrixPreset was set first, and either may change it afterwards.
			colorMatrixPreset = _preset;
		}
		
		#endregion
	}
}
