// Stand-in for UnityEngine's rendering components (Camera, Renderer, MeshRenderer, SpriteRenderer, TrailRenderer, Canvas,
// CanvasGroup, ParticleSystem) and RectTransformUtility: nothing is drawn; they keep what is set on them. A Camera maps
// points with a plain pinhole projection of its transform; Camera.main is the scene's "MainCamera", made when missing.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        /// <summary>
        /// Both sizes are always the whole screen here; Unity gives the size of the camera's own
        /// pixel rect, which a viewport rect or a target texture can make smaller.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        static Camera mainCam;
        public static Camera main
        {
            get
            {
                if (mainCam != null && mainCam.isActiveAndEnabled && mainCam.CompareTag("MainCamera")) return mainCam;
                mainCam = Engine.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
                if (mainCam == null)
                    mainCam = new GameObject("Main Camera", typeof(RectTransform)) { tag = "MainCamera", placeholder = true }.AddComponent<Camera>();
                return mainCam;
            }
        }
        public static Camera[] allCameras => Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = transform.InverseTransformDirection(p - transform.position);
            float h = orthographic ? orthographicSize : Math.Abs(l.z) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (h == 0) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + l.x / (h * aspect) * 0.5f, 0.5f + l.y / h * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var l = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
            return transform.position + transform.TransformDirection(l);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// On first read this makes a new blank material named after the object, whereas Unity
        /// returns a copy of the shared material.
        /// </summary>
        public Material material { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        // Screen space is taken as the canvas space (an overlay canvas of scale 1, no camera).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Unity casts a ray onto the rectangle's plane and returns false when it misses it;
            // here the point is taken at depth 10 from the camera and the answer is always true.
            localPoint = rect.InverseTransformPoint(cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 10)));
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 10));
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class ParticleSystem : Component
    {
        bool loop = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
        }
    }
}
