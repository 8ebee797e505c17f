// Stand-in for Unity's rendering, audio, animation and physics components on a headless player:
// they keep their settings; nothing is drawn, heard or simulated. An AudioSource "plays" for its
// clip's length; an Animation or Animator finishes its clip at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera found, whatever its tag; Unity's Camera.main returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// There is no projection here: camera-local coordinates map one unit to one pixel around
        /// the screen centre, ignoring fieldOfView, orthographicSize and rect. On an 800x600 screen
        /// a point at local (10, 0, 5) gives (410, 300, 5).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { var l = transform.InverseTransformPoint(p); return new Vector3(l.x + Screen.width / 2f, l.y + Screen.height / 2f, l.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.TransformPoint(new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        /// <summary>
        /// Every ray points along the camera's forward axis, so a perspective camera's rays do not
        /// spread out as they do in Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// material and sharedMaterial are the same object here; Unity's material getter hands out
        /// a per-renderer copy of the shared material.
        /// </summary>
        public Material material { get { return m_materials.Length > 0 ? m_materials[0] : (m_materials = new[] { new Material((Shader)null) })[0]; } set { m_materials = new[] { value }; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        Material[] m_materials = new Material[0];
        public Material[] materials { get { return m_materials; } set { m_materials = value; } }
        public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Only checks enabled and active; Unity's isVisible is true only while some camera sees
        /// the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool receiveShadows { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { }
    }

    public sealed class MaterialPropertyBlock
    {
        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetTexture(string name, Texture value) { }
        public void Clear() { }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
    public sealed class LineRenderer : Renderer { public void SetPosition(int index, Vector3 position) { } public int positionCount { get; set; } }
    public sealed class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } }
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
        public Mesh sharedMesh { get; set; }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
    }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        float m_startedAt = -1f;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Seconds since Play, not a position in the clip: it neither wraps when looping nor stops
        /// at the clip's end. Play at Time.time 3, read at 7 with a 2-second clip, gives 4.
        /// </summary>
        public float time { get { return m_startedAt < 0 ? 0f : Time.time - m_startedAt; } set { m_startedAt = Time.time - value; } }
        public int timeSamples { get; set; }
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public bool isPlaying
        {
            get { return m_startedAt >= 0f && m_Clip != null && (loop || Time.time - m_startedAt < m_Clip.length); }
        }
        public void Play() { m_startedAt = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { m_startedAt = Time.time + delay; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_startedAt = -1f; }
        /// <summary>
        /// Pause forgets the start time as Stop does, and UnPause does nothing, so a paused source
        /// never resumes; Unity resumes from the paused position.
        /// </summary>
        public void Pause() { m_startedAt = -1f; }
        public void UnPause() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip == null ? 0f : clip.length; } }
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
    }

    /// <summary>Legacy animation: a clip plays no frames; isPlaying stays false.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        [SerializeField] AnimationClip m_Animation;
        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return false; } }
        public AnimationState this[string name]
        {
            get { AnimationState s; if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } }; return s; }
        }
        public bool Play() { return true; }
        public bool Play(string animation) { return true; }
        public bool Play(PlayMode mode) { return true; }
        public bool Play(string animation, PlayMode mode) { return true; }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public AnimationState PlayQueued(string animation) { return this[animation]; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Rewind() { }
        public void Rewind(string name) { }
        public void Sample() { }
        public bool IsPlaying(string name) { return false; }
        public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }
        public void RemoveClip(string clipName) { m_states.Remove(clipName); }
        public int GetClipCount() { return m_states.Count; }
        public IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
    }

    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get { return new AnimationClip[0]; } } }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; set; }
        public int shortNameHash { get; set; }
        public float normalizedTime { get; set; }
        public float length { get; set; }
        public float speed { get; set; }
        public bool loop { get; set; }
        internal string m_name;
        /// <summary>
        /// Compares names rather than hashes: a state played as "Base Layer.Run" matches both
        /// IsName("Run") and IsName("Base Layer.Run").
        /// </summary>
        public bool IsName(string name) { return m_name == name || (m_name != null && m_name.EndsWith("." + name)); }
        public bool IsTag(string tag) { return false; }
    }

    /// <summary>An animator with no clips: every state it is sent to is finished at once.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = string.Empty;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }
        T Get<T>(string name) { object v; return m_params.TryGetValue(name, out v) && v is T t ? t : default(T); }
        public void SetTrigger(string name) { m_params[name] = true; }
        /// <summary>
        /// The trigger is stored under the id's decimal text, so it is not the trigger set by name
        /// even when id is StringToHash(name), unlike Unity. Triggers stay set until ResetTrigger,
        /// because nothing consumes them.
        /// </summary>
        public void SetTrigger(int id) { m_params[id.ToString()] = true; }
        public void ResetTrigger(string name) { m_params.Remove(name); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void Play(string stateName) { m_state = stateName; }
        public void Play(string stateName, int layer) { m_state = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { m_state = stateName; }
        public void Play(int stateNameHash) { }
        public void CrossFade(string stateName, float transitionDuration) { m_state = stateName; }
        public void CrossFade(string stateName, float transitionDuration, int layer) { m_state = stateName; }
        public void Update(float deltaTime) { }
        public void Rebind() { }
        /// <summary>
        /// Reports the last state passed to Play or CrossFade as already finished (normalizedTime
        /// 1), on any layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = 1f, m_name = m_state, shortNameHash = StringToHash(m_state) }; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        /// <summary>
        /// Uses string.GetHashCode, which does not give Unity's hash and on .NET Core differs
        /// between runs; null hashes as the empty string.
        /// </summary>
        public static int StringToHash(string name) { return (name ?? "").GetHashCode(); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>A curve evaluated by straight lines between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        public AnimationCurve() { }
        public Keyframe[] keys { get { return m_Keys; } set { m_Keys = value; } }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        /// <summary>
        /// A key at an existing time is added beside it, and the first index at that time is
        /// returned; Unity adds nothing and returns -1.
        /// </summary>
        public int AddKey(float time, float value) { var l = new List<Keyframe>(m_Keys) { new Keyframe(time, value) }; l.Sort((a, b) => a.time.CompareTo(b.time)); m_Keys = l.ToArray(); return l.FindIndex(k => k.time == time); }
        /// <summary>
        /// Draws straight lines between keys, ignoring tangents and wrap modes, and clamps to the
        /// end values: keys (0, 0) and (2, 10) give 2.5 at 0.5 and 10 at 3.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
                if (time <= m_Keys[i].time)
                {
                    var a = m_Keys[i - 1]; var b = m_Keys[i];
                    return b.time == a.time ? b.value : Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            return m_Keys[m_Keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
        /// <summary>
        /// Same as Linear: keys (0, 0) and (1, 1) give 0.25 at 0.25, where Unity's eased curve
        /// gives about 0.156.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return Linear(timeStart, valueStart, timeEnd, valueEnd); }
    }

    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) { return Color.white; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get { return false; } }
        public bool isStopped { get { return true; } }
        public bool isPaused { get { return false; } }
        public bool isEmitting { get { return false; } }
        public float duration { get { return 0f; } }
        public bool loop { get; set; }
        public float startDelay { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float startLifetime { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public int particleCount { get { return 0; } }
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Pause() { }
        public void Clear() { }
        public void Simulate(float t) { }
        public void Emit(int count) { }
        public bool IsAlive() { return false; }
        public bool IsAlive(bool withChildren) { return false; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool OverlapPoint(Vector2 point) { return false; }
    }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }
    public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
    public class PolygonCollider2D : Collider2D { }
    public class Collider : Component { public bool enabled { get; set; } = true; public bool isTrigger { get; set; } }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
    public sealed class Rigidbody2D : Component { public Vector2 velocity { get; set; } public bool isKinematic { get; set; } public float gravityScale { get; set; } = 1f; }

    public struct RaycastHit2D { public Collider2D collider { get; set; } public Vector2 point { get; set; } public Transform transform { get { return collider == null ? null : collider.transform; } } public static implicit operator bool(RaycastHit2D h) { return h.collider != null; } }
    public static class Physics2D
    {
        /// <summary>
        /// Always misses; no collider is ever hit.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
        public static Collider2D OverlapPoint(Vector2 point) { return null; }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return new RaycastHit2D[0]; }
    }
}

namespace UnityEngine
{
    /// <summary>The Java side of an Android plug-in. There is no device here: a Java object is
    /// created by name and answers every call with nothing.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public string className { get; private set; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
