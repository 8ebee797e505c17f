// Stand-in for the LWF runtime's Unity component (LWFObject, LWFBlendMode): loads a file as blank data,
// runs it on Update with the frame time and raises its render events on LateUpdate; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using LWF.UnityRenderer;

/// <summary>Blend modes as the numbers a Movie's blendMode takes (see LWF.Format.Constant).</summary>
public enum LWFBlendMode
{
    Normal = 0,
    Add = 1
}

/// <summary>
/// The component that plays one LWF file. Until a file is loaded, lwf is a blank file of its own,
/// so an object whose file is not set (a blank prefab) still has a stage to attach movies to.
/// Pointer events on the object reach the file's buttons.
/// </summary>
public class LWFObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    LWF.LWF m_lwf;
    bool m_autoUpdate = true;
    Action<LWF.LWF> m_destroyCallback;

    public LWF.LWFRendererType rendererType { get; private set; }
    public bool useAdditionalColor { get; private set; }
    public string shaderName { get; private set; }
    public int sortingOrder { get; set; }
    public string sortingLayerName { get; set; } = "Default";

    public LWF.LWF lwf
    {
        get { return m_lwf ?? (m_lwf = new LWF.LWF(new LWF.Data())); }
    }

    public void UseCombinedMeshRenderer() { rendererType = LWF.LWFRendererType.CombinedMeshRenderer; }
    public void UseDrawMeshRenderer() { rendererType = LWF.LWFRendererType.DrawMeshRenderer; }
    public void UseUIVertexRenderer() { rendererType = LWF.LWFRendererType.UIVertexRenderer; }

    /// <summary>
    /// Loads the file at path through dataLoader (shared per path by ResourceCache) in place of the
    /// current one. Blank data names no textures, so textureLoader and textureUnloader are not
    /// called; the prefixes, depth, render queue and cameras only place drawing, which is not done.
    /// lwfLoadCallback and rootLoadCallback run once the file is in; lwfDestroyCallback when it goes.
    /// With autoUpdate false the file moves only when the caller runs it.
    /// </summary>
    public bool Load(string path, string texturePrefix = null, string fontPrefix = "", float zOffset = 0f,
        float zRate = 1f, int renderQueueOffset = 0, Camera renderCamera = null, Camera inputCamera = null,
        bool autoUpdate = true, bool useAdditionalColor = false, Action<LWF.LWF> lwfLoadCallback = null,
        Action<LWF.LWF> lwfDestroyCallback = null, Action<LWF.Movie> rootLoadCallback = null,
        Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null,
        Action<Texture2D> textureUnloader = null, string shaderName = "LWF")
    {
        var data = ResourceCache.SharedInstance().LoadLWFData(path, lwfDataLoader);
        DestroyLWF();
        m_lwf = new LWF.LWF(data);
        m_autoUpdate = autoUpdate;
        m_destroyCallback = lwfDestroyCallback;
        this.useAdditionalColor = useAdditionalColor;
        this.shaderName = shaderName;
        if (lwfLoadCallback != null) lwfLoadCallback(m_lwf);
        if (rootLoadCallback != null) rootLoadCallback(m_lwf._root);
        return true;
    }

    public void ScaleTo(float x, float y) { lwf._root.ScaleTo(x, y); }
    public void SetAlpha(float alpha) { lwf._root.SetAlpha(alpha); }

    /// <summary>Detaches the movie of this linkage attached to the root under attachName.</summary>
    public void DetachMovie(string linkageName, string attachName)
    {
        var root = lwf._root;
        var movie = root.Find(attachName, false);
        if (movie != null && movie.linkageName == linkageName) root.DetachMovie(movie);
    }

    void Update()
    {
        if (m_lwf != null && m_autoUpdate) m_lwf.Exec(Time.deltaTime);
    }

    void LateUpdate()
    {
        if (m_lwf != null && m_autoUpdate) m_lwf.Render();
    }

    void OnDestroy() { DestroyLWF(); }

    void DestroyLWF()
    {
        if (m_lwf == null) return;
        m_lwf.Destroy();
        if (m_destroyCallback != null) m_destroyCallback(m_lwf);
        m_lwf = null;
        m_destroyCallback = null;
    }

    public void OnPointerEnter(PointerEventData eventData) { if (m_lwf != null) m_lwf.Pointer("rollOver"); }
    public void OnPointerExit(PointerEventData eventData) { if (m_lwf != null) m_lwf.Pointer("rollOut"); }
    public void OnPointerDown(PointerEventData eventData) { if (m_lwf != null) m_lwf.Pointer("press"); }
    public void OnPointerUp(PointerEventData eventData) { if (m_lwf != null) m_lwf.Pointer("release"); }
}
