// Stand-in for UnityEngine.UI and the canvas components: they hold their values and raise their
// events (a Button click calls onClick, a Toggle change calls onValueChanged...); nothing is drawn
// or laid out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        /// <summary>
        /// Does nothing here. Unity runs the pending layout and graphic rebuilds of every canvas at
        /// this point.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored, the screen point is read as a world point at z 0, and the
            // result is always true. Unity casts a ray from the point onto the rectangle's plane
            // and returns false when the ray misses it.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p; ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p);
            return rect.rect.Contains(p);
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        /// <summary>
        /// This stub returns null for both the default material and the main texture. Unity's
        /// Graphic gives the default canvas material and a white texture.
        /// </summary>
        public virtual Material defaultMaterial { get { return null; } }
        public virtual Texture mainTexture { get { return null; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        /// <summary>
        /// Gives the sibling index here. Unity reports the canvas renderer's draw depth, which is
        /// -1 while the graphic is not drawn.
        /// </summary>
        public int depth { get { return transform.GetSiblingIndex(); } }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        /// <summary>
        /// The colour is set at once, alpha included, whatever the duration and useAlpha. Unity
        /// tweens the CanvasRenderer's colour over the duration and leaves the Graphic's color
        /// unchanged.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
        /// <summary>
        /// Sets the Graphic's alpha at once. Unity tweens the CanvasRenderer's alpha over the
        /// duration instead.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }
        /// <summary>
        /// Leaves the mesh empty. Unity's Graphic fills one coloured quad covering the rectangle.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
        public virtual void GraphicUpdateComplete() { }
        public virtual void LayoutComplete() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }

    public sealed class CanvasRenderer : Component
    {
        float m_alpha = 1f;
        Color m_color = Color.white;
        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() { return m_alpha; }
        public void SetColor(Color c) { m_color = c; }
        public Color GetColor() { return m_color; }
        public bool cull { get; set; }
        public void Clear() { }
        public void SetMaterial(Material m, Texture t) { }
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<int> m_indices = new List<int>();
        public int currentVertCount { get { return m_verts.Count; } }
        public int currentIndexCount { get { return m_indices.Count; } }
        public void Clear() { m_verts.Clear(); m_indices.Clear(); }
        public void AddVert(UIVertex v) { m_verts.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void AddTriangle(int a, int b, int c) { m_indices.Add(a); m_indices.Add(b); m_indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] verts) { int s = m_verts.Count; m_verts.AddRange(verts); AddTriangle(s, s + 1, s + 2); AddTriangle(s + 2, s + 3, s); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { foreach (var v in verts) { m_indices.Add(m_verts.Count); m_verts.Add(v); } }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_indices.Select(i => m_verts[i])); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_verts[i] = vertex; }
        /// <summary>
        /// Only positions and triangles reach the mesh here. Unity's FillMesh also writes colours,
        /// UV channels, normals and tangents.
        /// </summary>
        public void FillMesh(Mesh mesh) { mesh.vertices = m_verts.Select(v => v.position).ToArray(); mesh.triangles = m_indices.ToArray(); }
        public void Dispose() { }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector4 tangent;
        /// <summary>
        /// The tangent stays zero in this stub. Unity's simpleVert uses a tangent of (1, 0, 0, -1).
        /// </summary>
        public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back }; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }
        public enum Origin90 { BottomLeft = 0, TopLeft = 1, TopRight = 2, BottomRight = 3 }
        public enum Origin180 { Bottom = 0, Left = 1, Top = 2, Right = 3 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] bool m_FillCenter = true;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public float alphaHitTestMinimumThreshold { get; set; }
        [Obsolete] public float eventAlphaThreshold { get; set; }
        /// <summary>
        /// Always false here, and pixelsPerUnit below is fixed at 1. Unity reports whether the
        /// sprite has a border and derives pixelsPerUnit from the sprite and the canvas.
        /// </summary>
        public bool hasBorder { get { return false; } }
        public override Texture mainTexture { get { return overrideSprite == null ? null : overrideSprite.texture; } }
        public float pixelsPerUnit { get { return 1f; } }
        public override void SetNativeSize()
        {
            // Only sizeDelta is set here. Unity's Image also sets anchorMax to anchorMin so that
            // the size is absolute.
            if (overrideSprite != null) rectTransform.sizeDelta = overrideSprite.rect.size;
        }
        /// <summary>
        /// Returns raycastTarget whatever the point. Unity's version does not look at
        /// raycastTarget: every point passes when alphaHitTestMinimumThreshold is 0 or less, and
        /// otherwise the sprite's alpha is sampled.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return raycastTarget; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
        /// <summary>
        /// Uses the whole texture size. Unity multiplies the width and height by uvRect's width and
        /// height and also sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    [Serializable]
    public class FontData
    {
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public bool bestFit;
        public int minSize = 10;
        public int maxSize = 40;
        public TextAnchor alignment;
        public bool alignByGeometry;
        public bool richText = true;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public float lineSpacing = 1f;
        public static FontData defaultFontData { get { return new FontData(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] FontData m_FontData = FontData.defaultFontData;
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_FontData.font; } set { m_FontData.font = value; } }
        public int fontSize { get { return m_FontData.fontSize; } set { m_FontData.fontSize = value; } }
        public FontStyle fontStyle { get { return m_FontData.fontStyle; } set { m_FontData.fontStyle = value; } }
        public TextAnchor alignment { get { return m_FontData.alignment; } set { m_FontData.alignment = value; } }
        public bool supportRichText { get { return m_FontData.richText; } set { m_FontData.richText = value; } }
        public bool resizeTextForBestFit { get { return m_FontData.bestFit; } set { m_FontData.bestFit = value; } }
        public int resizeTextMinSize { get { return m_FontData.minSize; } set { m_FontData.minSize = value; } }
        public int resizeTextMaxSize { get { return m_FontData.maxSize; } set { m_FontData.maxSize = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_FontData.horizontalOverflow; } set { m_FontData.horizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_FontData.verticalOverflow; } set { m_FontData.verticalOverflow = value; } }
        public float lineSpacing { get { return m_FontData.lineSpacing; } set { m_FontData.lineSpacing = value; } }
        public bool alignByGeometry { get { return m_FontData.alignByGeometry; } set { m_FontData.alignByGeometry = value; } }
        // Without a font renderer, a line is taken as one unit per character at the font size.
        public virtual float preferredWidth { get { return (m_Text ?? "").Split('\n').Max(l => l.Length) * fontSize; } }
        public virtual float preferredHeight { get { return (m_Text ?? "").Split('\n').Length * fontSize * lineSpacing; } }
        public float pixelsPerUnit { get { return 1f; } }
        public TextGenerator cachedTextGenerator { get { return new TextGenerator(this); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return new TextGenerator(this); } }
        /// <summary>
        /// Only font and fontSize are filled in and the extents are dropped. Unity fills every
        /// generation setting from the Text.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) { return new TextGenerationSettings { font = font, fontSize = fontSize }; }
        public void FontTextureChanged() { }
    }

    public struct TextGenerationSettings { public Font font; public int fontSize; public Vector2 generationExtents; public float scaleFactor; }

    public class TextGenerator
    {
        readonly Text m_text;
        public TextGenerator() { }
        internal TextGenerator(Text t) { m_text = t; }
        /// <summary>
        /// Counts only lines split by a newline. Unity's generator counts the lines left after
        /// wrapping.
        /// </summary>
        public int lineCount { get { return m_text == null ? 0 : m_text.text.Split('\n').Length; } }
        public int characterCount { get { return m_text == null ? 0 : m_text.text.Length; } }
        public int characterCountVisible { get { return characterCount; } }
        public float GetPreferredWidth(string str, TextGenerationSettings settings) { return (str ?? "").Length * settings.fontSize; }
        public float GetPreferredHeight(string str, TextGenerationSettings settings) { return (str ?? "").Split('\n').Length * settings.fontSize; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f }; } }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [Serializable]
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal", highlightedTrigger = "Highlighted", pressedTrigger = "Pressed", disabledTrigger = "Disabled";
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();

        /// <summary>
        /// Builds a new list from Object.FindObjectsOfType on each read, so changing the returned
        /// list has no effect. Unity keeps one static list, updated as Selectables are enabled and
        /// disabled.
        /// </summary>
        public static List<Selectable> allSelectables { get { return Object.FindObjectsOfType<Selectable>().ToList(); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        /// <summary>Interactable here and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }
        /// <summary>
        /// Only Normal or Disabled can come out here, because no pointer or selection state is
        /// tracked. DoStateTransition below does nothing, so no tint, sprite swap or animation
        /// trigger is applied.
        /// </summary>
        protected SelectionState currentSelectionState { get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; } }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        /// <summary>
        /// The pointer and selection handlers are empty. Unity's OnPointerDown selects the object
        /// and marks it pressed, and enter and exit track highlighting.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }
        /// <summary>
        /// Always false here, since no pointer press is recorded.
        /// </summary>
        protected bool IsPressed() { return false; }
        /// <summary>
        /// Both give null whatever the navigation mode or explicit targets. Unity returns the
        /// explicit target or searches for the nearest Selectable in that direction.
        /// </summary>
        public Selectable FindSelectableOnUp() { return null; }
        public Selectable FindSelectableOnDown() { return null; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { if (m_Group != null) m_Group.UnregisterToggle(this); m_Group = value; if (m_Group != null && isActiveAndEnabled) m_Group.RegisterToggle(this); }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        protected override void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        void Set(bool value, bool send)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Turning a toggle off from code is not resisted here. In Unity, Set turns the value
            // back on when the toggle is in an active group that does not allow switching off and
            // no other toggle is on.
            if (m_Group != null && isActiveAndEnabled && m_IsOn) m_Group.NotifyToggleOn(this);
            // The checkmark's alpha is set at once whatever toggleTransition is. Unity fades it
            // with CrossFadeAlpha when the transition is Fade.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (send) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            // This guard is the only thing keeping a group from having no toggle on, and it runs
            // only for clicks and submits. Setting isOn to false from code passes it by.
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveToggles().Count() <= 1) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
        public void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }
        public void NotifyToggleOn(Toggle toggle) { foreach (var t in m_Toggles.ToList()) if (t != toggle) t.isOn = false; }
        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }
        public void SetAllTogglesOff() { foreach (var t in m_Toggles.ToList()) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        float Clamp(float v) { v = Mathf.Clamp(v, m_MinValue, m_MaxValue); return m_WholeNumbers ? Mathf.Round(v) : v; }
        protected virtual void Set(float input) { Set(input, true); }
        protected virtual void Set(float input, bool sendCallback)
        {
            var v = Clamp(input);
            if (m_Value == v) return;
            // fillRect and handleRect are never moved here. Unity sets their anchors from
            // normalizedValue whenever the value changes.
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] Direction m_Direction;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
        /// <summary>
        /// numberOfSteps is never applied. In Unity, with two or more steps the value is rounded to
        /// the nearest step, so 0.3 with 5 steps reads as 0.25.
        /// </summary>
        public float value { get { return m_Value; } set { var v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; m_OnValueChanged.Invoke(v); } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // A plain stored value here, starting at (0, 1), and setting it never moves content.
            // Unity works the position out from where content sits in the viewport, and setting it
            // moves content.
            set { if (m_NormalizedPosition == value) return; m_NormalizedPosition = value; m_OnValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
        /// <summary>
        /// The drag and scroll handlers and LateUpdate are empty, so content never moves and
        /// velocity changes only when set. Unity moves content on drag and scroll and applies
        /// inertia and elasticity each frame.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        protected virtual void LateUpdate() { }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
        public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] LineType m_LineType;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public InputType inputType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public bool shouldHideMobileInput { get; set; }
        public int caretPosition { get; set; }
        public Color selectionColor { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        [Obsolete] public OnChangeEvent onValueChange { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                // Only the character limit is applied here, and onValidateInput is run only by
                // Type below. Unity's setter also strips newlines and tabs for a single-line field
                // and passes every character through onValidateInput or characterValidation.
                var v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        /// <summary>Typing done: sets the text as a person would, then ends the edit.</summary>
        public void Type(string value)
        {
            if (readOnly || !IsInteractable()) return;
            var v = value ?? string.Empty;
            if (onValidateInput != null)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var ch in v) { var c = onValidateInput(sb.ToString(), sb.Length, ch); if (c != '\0') sb.Append(c); }
                v = sb.ToString();
            }
            text = v;
            m_OnEndEdit.Invoke(m_Text);
        }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        public void ForceLabelUpdate() { }
        public void MoveTextEnd(bool shift) { }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        /// <summary>
        /// Fires onEndEdit at once. Unity's OnSubmit only marks an unfocused field to be focused on
        /// its next update.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { m_OnEndEdit.Invoke(m_Text); }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public float preferredWidth { get { return 0f; } }
        public float preferredHeight { get { return 0f; } }
        protected void SetDirty() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float dynamicPixelsPerUnit { get; set; } = 1f;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
        public override Camera eventCamera { get { return null; } }
        /// <summary>
        /// Never adds a result, so no pointer ever hits a graphic through this raycaster. Unity's
        /// version collects the graphics under the pointer.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        /// <summary>
        /// Does not check that a Graphic is present. Unity's Mask also needs a Graphic on the
        /// object to be enabled.
        /// </summary>
        public virtual bool MaskEnabled() { return IsActive(); }
    }
    public class RectMask2D : UIBehaviour { }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
        public virtual void ModifyMesh(Mesh mesh) { }
    }
    [Obsolete] public abstract class BaseVertexEffect : UIBehaviour { public abstract void ModifyVertices(List<UIVertex> verts); }
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
        /// <summary>
        /// Adds nothing to the mesh here. Unity's Shadow adds a copy of each vertex shifted by
        /// effectDistance and tinted with effectColor, and Outline adds four such copies.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }
    public class Outline : Shadow { }
    /// <summary>
    /// Leaves the mesh as it is. Unity copies each vertex position into uv1.
    /// </summary>
    public class PositionAsUV1 : BaseMeshEffect { public override void ModifyMesh(VertexHelper vh) { } }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
}
