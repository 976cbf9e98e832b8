// Stand-in for the Unity engine: resources, assets, JSON, web requests, input and the
// rendering and physics members that the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        /// <summary>
        /// A TextAsset from Resources/&lt;path&gt;.txt beside the program, a Material from a blank
        /// placeholder Resources/&lt;path&gt;.mat; null for anything else.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only TextAsset (.txt) and Material (.mat) files beside the program load in this
            // stub, each cached by path; Unity's Resources.Load loads any asset type from the
            // project's Resources folders.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!s_Loaded.TryGetValue(path, out Object asset))
            {
                if (systemTypeInstance == typeof(TextAsset) && File.Exists(file + ".txt"))
                {
                    asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
                }
                else if (systemTypeInstance == typeof(Material) && File.Exists(file + ".mat"))
                {
                    // The .mat file's content is ignored and a blank material comes back, unlike
                    // Unity, which loads the material's saved settings.
                    asset = new Material(null);
                }
                else
                {
                    return null;
                }
                asset.name = Path.GetFileName(path);
                s_Loaded[path] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>Every live object of the type, prefabs and inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return EngineLoop.AllObjects().OfType<T>().ToArray();
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This stub always returns a new shader, while Unity returns null when no shader of
            // that name exists.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Mesh : Object
    {
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Public fields by their exact names; unknown keys are ignored. An empty string gives null.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            // System.Text.Json also fills public properties, which Unity's JsonUtility ignores
            // since it reads fields only.
            return JsonSerializer.Deserialize<T>(json, s_Options);
        }
    }

    /// <summary>
    /// A real HTTP GET; a coroutine that yields it waits until it is done.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient();
        volatile bool m_Done;

        public string text { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            get { return m_Done; }
        }

        public override bool keepWaiting
        {
            get { return !m_Done; }
        }

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await s_Client.GetAsync(url);
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                m_Done = true;
            });
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        H = 104,
        X = 120,
        Y = 121
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>
    /// The host sets the input of a frame and clears it after.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static bool mouseButton0Down;
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        /// <summary>
        /// Only button 0 can ever be down in this stub; Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButton0Down; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static void Clear()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            axes.Clear();
            touches.Clear();
            mouseButton0Down = false;
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field here; in Unity, reading Renderer.material makes a copy of the material for
        /// this renderer.
        /// </summary>
        public Material material;
    }

    /// <summary>
    /// A box of the object's world scale around its position.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider that the ray meets.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            // Every collider is treated as a box of the object's scale, and one the ray starts
            // inside is hit at distance 0; Unity uses the collider's real shape and skips
            // colliders the ray starts inside.
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (GameObject go in EngineLoop.SceneObjects().Where(go => go.activeInHierarchy))
            {
                Collider c = go.GetComponent<Collider>();
                if (c == null || !c.enabled)
                {
                    continue;
                }
                Vector3 centre = go.transform.position;
                Vector3 half = go.transform.lossyScale * 0.5f;
                float near = 0, far = float.MaxValue;
                float[] o = { origin.x - centre.x, origin.y - centre.y, origin.z - centre.z };
                float[] d = { direction.x, direction.y, direction.z };
                float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (Math.Abs(o[i]) > h[i]) far = -1;
                        continue;
                    }
                    float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = near };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public enum StereoscopicEye
        {
            Left,
            Right
        }

        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public float fieldOfView = 60;
        public readonly Matrix4x4[] stereoViewMatrix = new Matrix4x4[2];
        public readonly Matrix4x4[] stereoProjectionMatrix = new Matrix4x4[2];

        /// <summary>The view matrix: the camera's world-to-local with z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 flip = Matrix4x4.identity;
                flip[2, 2] = -1;
                return flip * transform.worldToLocalMatrix;
            }
        }

        public void SetStereoViewMatrix(StereoscopicEye eye, Matrix4x4 matrix)
        {
            stereoViewMatrix[(int)eye] = matrix;
        }

        public void SetStereoProjectionMatrix(StereoscopicEye eye, Matrix4x4 matrix)
        {
            stereoProjectionMatrix[(int)eye] = matrix;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true here; Unity projects through the
            // camera onto the rectangle's plane and returns false when that plane is not hit.
            localPoint = rect.worldToLocalMatrix.MultiplyPoint(screenPoint);
            return true;
        }
    }

    /// <summary>What was drawn this frame, kept until the next frame starts.</summary>
    public static class Gizmos
    {
        public static readonly List<(Vector3 from, Vector3 to)> s_Lines = new List<(Vector3, Vector3)>();

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            s_Lines.Add((from, to));
        }
    }

    public static class Graphics
    {
        public static readonly List<(Mesh mesh, Matrix4x4 matrix, Material material, int layer)> s_Drawn = new List<(Mesh, Matrix4x4, Material, int)>();

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            s_Drawn.Add((mesh, matrix, material, layer));
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so nothing is added; Unity adds the required component when the
        /// script is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}
