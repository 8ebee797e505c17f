/*
 * Three LWF renderer choices, with CombinedMeshRenderer as the zero default.
 */
namespace Or.UI
{
	public enum LWFRendererType
	{
		CombinedMeshRenderer,
		DrawMeshRenderer,
		UIVertexRenderer
	}
}
