// Stand-in for the Unity engine (UnityEngine): Camera (perspective projection) and Screen. Not Unity's code; written from what the game calls.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static float dpi { get; } = 326f;
    }

    public class Camera : Behaviour
    {
        internal static Camera StubCached;
        public float fieldOfView = 60f, nearClipPlane = 0.3f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        static bool IsMain(Camera c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera");
        }

        // First active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                if (IsMain(StubCached)) return StubCached;
                StubCached = null;
                foreach (var c in FindObjectsOfType<Camera>())
                    if (IsMain(c)) return StubCached = c;
                return null;
            }
        }

        float TanY { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Ray from the near plane through the pixel, away from the camera.
        public Ray ScreenPointToRay(Vector3 p)
        {
            float ty = TanY, tx = ty * aspect;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * tx, (p.y / Screen.height * 2 - 1) * ty, 1);
            Vector3 d = transform.rotation * local;
            return new Ray(transform.position + d * nearClipPlane, d.normalized);
        }

        // Pixel position; z is the depth along the camera's forward (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float ty = TanY, tx = ty * aspect;
            return new Vector3((l.x / (l.z * tx) + 1) * 0.5f * Screen.width, (l.y / (l.z * ty) + 1) * 0.5f * Screen.height, l.z);
        }
    }
}
