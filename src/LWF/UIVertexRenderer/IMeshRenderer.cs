/*
 * Renderer contract that takes a UIVertexBuffer to update its mesh.
 */
namespace LWF.UIVertexRenderer
{
	public interface IMeshRenderer
	{
		void UpdateMesh(UIVertexBuffer buffer);
	}
}
