/*
 * Renderer contract that takes a CombinedMeshBuffer to update its mesh.
 */
namespace LWF.CombinedMeshRenderer
{
	public interface IMeshRenderer
	{
		void UpdateMesh(CombinedMeshBuffer buffer);
	}
}
