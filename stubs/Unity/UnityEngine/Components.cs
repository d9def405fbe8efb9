// Stand-in for Unity's built-in components and assets that the scripts touch: renderers,
// materials, textures, legacy particles, the camera and collider (plain ray and plane math),
// audio (no sound), the Android bridge (logs its calls) and IMGUI (draws nothing).
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; }
    }

    public enum FilterMode { Bilinear }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial;

        /// <summary>As in Unity, reading material gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return instance;
            }
            set { instance = value; sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Legacy particle emitter: the values only.</summary>
    public class ParticleEmitter : Component
    {
        public float minEmission, maxEmission;
    }

    /// <summary>Legacy particle renderer: the values only.</summary>
    public class ParticleRenderer : Renderer
    {
        public float maxParticleSize;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>A perspective ray through the screen point (1280x720) from the camera's place.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    /// <summary>A flat collider: the plane through its object's position, facing its up.</summary>
    public class Collider : Component
    {
        public bool enabled = true;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 normal = transform.up;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Math.Abs(denom) < 1e-6f) return false;
            float distance = Vector3.Dot(transform.position - ray.origin, normal) / denom;
            if (distance < 0 || distance > maxDistance) return false;
            hitInfo.point = ray.GetPoint(distance);
            hitInfo.distance = distance;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider { }

    public class AudioClip : Object { }

    /// <summary>No sound here: the calls and the values only.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>The device stand-in: there is no Android here, a call is logged.</summary>
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public void Dispose() { }
    }

    /// <summary>Immediate-mode GUI: draws nothing.</summary>
    public static class GUI
    {
        public static void SetNextControlName(string name) { }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
    }

    public static class GUILayout
    {
        public static void Label(string text, params object[] options) { }
    }
}
