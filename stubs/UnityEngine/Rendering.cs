// Stand-in for the Unity engine (UnityEngine): cameras, renderers, lights, particles, physics queries and the
// immediate-mode GUI, blank where the device or the renderer would act. Values are kept; nothing is drawn.
// Camera.WorldToScreenPoint maps world x/y straight to the screen. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public sealed class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public bool allowHDR { get; set; }
        public void Render() { }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 l = transform.InverseTransformPoint(p); return new Vector3(Screen.width / 2f + l.x * 100f, Screen.height / 2f + l.y * 100f, l.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) / 100f, (s.y - Screen.height / 2f) / 100f, s.z)); }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Ray ScreenPointToRay(Vector3 s) { Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)); return new Ray(o, transform.forward); }
        public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(new Vector3(v.x * Screen.width, v.y * Screen.height, 0f)); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled; } }
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material { name = name } }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public bool receiveShadows { get; set; }
        public void GetPropertyBlock(MaterialPropertyBlock block) { }
        public void SetPropertyBlock(MaterialPropertyBlock block) { }
    }
    public class MaterialPropertyBlock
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
    public class MeshRenderer : Renderer { }
    public sealed class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; } = new Mesh();
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
        public float GetBlendShapeWeight(int index) { return m_Weights.TryGetValue(index, out float v) ? v : 0f; }
    }
    public sealed class LineRenderer : Renderer { public int positionCount { get; set; } public void SetPosition(int index, Vector3 p) { } }
    public sealed class TextMesh : Component { public string text { get; set; } = ""; public Color color { get; set; } = Color.white; }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float bounceIntensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = Color.gray;
        public static float ambientIntensity { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Material skybox { get; set; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static void SetQualityLevel(int index) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public bool isPaused { get { return false; } }
        public bool isEmitting { get { return m_Playing; } }
        public int particleCount { get { return 0; } }
        public float time { get; set; }
        public MainModule main { get { return new MainModule(); } }
        public EmissionModule emission { get { return new EmissionModule(); } }
        public void Play() { m_Playing = true; }
        public void Play(bool withChildren) { Play(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Stop(bool withChildren) { Stop(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false; }
        public void Pause() { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Emit(int count) { }
        public bool IsAlive() { return m_Playing; }
        public bool IsAlive(bool withChildren) { return m_Playing; }
        public float startLifetime { get; set; } = 1f;
        public float startSpeed { get; set; } = 1f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float duration { get { return 1f; } }
        public bool loop { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public struct MainModule
        {
            public float duration { get { return 1f; } set { } }
            public bool loop { get { return false; } set { } }
            public MinMaxGradient startColor { get { return new MinMaxGradient(Color.white); } set { } }
            public MinMaxCurve startLifetime { get { return new MinMaxCurve(1f); } set { } }
            public MinMaxCurve startSize { get { return new MinMaxCurve(1f); } set { } }
            public MinMaxCurve startSpeed { get { return new MinMaxCurve(1f); } set { } }
            public float simulationSpeed { get { return 1f; } set { } }
        }
        public struct EmissionModule
        {
            public bool enabled { get { return true; } set { } }
            public MinMaxCurve rateOverTime { get { return new MinMaxCurve(10f); } set { } }
            [Obsolete] public MinMaxCurve rate { get { return rateOverTime; } set { } }
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMax { get { return constant; } set { constant = value; } }
            public float constantMin { get { return constant; } set { constant = value; } }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
    public sealed class ParticleSystemRenderer : Renderer { }

    // ---- physics: colliders answer no ray, as nothing is rendered or simulated ----
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
    }
    public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }
    public class SphereCollider : Collider { public Vector3 center { get; set; } public float radius { get; set; } = 0.5f; }
    public class CapsuleCollider : Collider { public Vector3 center { get; set; } public float radius { get; set; } = 0.5f; public float height { get; set; } = 2f; }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
    public class Rigidbody : Component { public bool isKinematic { get; set; } public bool useGravity { get; set; } = true; public Vector3 velocity { get; set; } }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        /// <summary>Set by the host: the collider a touch at the screen lands on.</summary>
        public static Collider PointerCollider { get; set; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), out RaycastHit _, maxDistance); }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, -1); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, -1); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            // The touch lands on the pointer's collider; the ray also passes every other collider
            // whose bounds hold that point.
            Collider c = PointerCollider;
            if (c == null || !c.gameObject.activeInHierarchy || !c.enabled) return new RaycastHit[0];
            Vector3 point = c.transform.position;
            return new[] { c }.Concat(SceneRegistry.FindLive(typeof(Collider), false).Cast<Collider>().Where(o => o != c && o.bounds.Contains(point)))
                .Where(o => o.enabled && (layerMask & (1 << o.gameObject.layer)) != 0)
                .Select(o => new RaycastHit { collider = o, point = point, distance = 1f }).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }
    }

    /// <summary>A web request: the stand-in has no network, so every request ends at once with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
        public string error { get { return "no network in the stand-in"; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public ThreadPriority threadPriority { get; set; }
        public override bool keepWaiting { get { return false; } }
        public Texture2D texture { get { return new Texture2D(4, 4); } }
        public void Dispose() { }
    }

    // ---- immediate-mode GUI: no screen, so nothing is pressed ----
    public class GUIStyleState { public Color textColor { get; set; } = Color.white; public Texture2D background { get; set; } }
    [Serializable]
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; normal.textColor = other.normal.textColor; alignment = other.alignment; } }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public Font font { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public float fixedHeight { get; set; }
        public float fixedWidth { get; set; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }
    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle toggle { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
    }
    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public static GUIContent none { get { return new GUIContent(""); } }
    }
    public sealed class GUILayoutOption { }
    public static class GUI
    {
        static GUISkin s_Skin;
        public static GUISkin skin { get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); } set { s_Skin = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static float HorizontalSlider(Rect position, float value, float left, float right) { return value; }
        public static string TextField(Rect position, string text) { return text; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DragWindow() { }
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text) { return clientRect; }
        public delegate void WindowFunction(int id);
    }
    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool e) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
    public static class GUIUtility
    {
        public static Vector2 GUIToScreenPoint(Vector2 p) { return p; }
        public static Vector2 ScreenToGUIPoint(Vector2 p) { return p; }
        public static void RotateAroundPivot(float angle, Vector2 pivot) { }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) { }
        public static int hotControl { get; set; }
    }
    [Obsolete] public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Material material { get; set; } = new Material();
    }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
}
