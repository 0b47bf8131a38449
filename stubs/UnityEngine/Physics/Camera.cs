// Stand-in for UnityEngine.Camera (Unity engine): projection between the screen (origin bottom-left) and the world, from the camera's transform.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;   // vertical, degrees
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half extents of the view at depth 1 (perspective) or of the view box (orthographic).
        Vector2 Half()
        {
            float h = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        // The ray starts on the near plane, as Unity's does.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var half = Half();
            float nx = 2f * pos.x / Screen.width - 1f, ny = 2f * pos.y / Screen.height - 1f;
            var t = transform;
            if (orthographic)
                return new Ray(t.position + t.rotation * new Vector3(nx * half.x, ny * half.y, nearClipPlane), t.rotation * Vector3.forward);
            var local = new Vector3(nx * half.x, ny * half.y, 1f);
            return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
        }

        // x, y in pixels; z = depth in world units in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var half = Half();
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float d = orthographic ? 1f : local.z;
            return new Vector3((local.x / (d * half.x) + 1f) * 0.5f * Screen.width, (local.y / (d * half.y) + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
