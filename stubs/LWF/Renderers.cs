// Stand-in for the LWF runtime's mesh buffers (LWF.CombinedMeshRenderer.CombinedMeshBuffer,
// LWF.UIVertexRenderer.UIVertexBuffer) named by the IMeshRenderer interfaces in src/LWF. Nothing is
// drawn here, so no buffer is ever filled or handed to a renderer.

namespace LWF.CombinedMeshRenderer
{
    public class CombinedMeshBuffer { }
}

namespace LWF.UIVertexRenderer
{
    public class UIVertexBuffer { }
}
