// Stand-in for UnityEngine.Camera (the Unity engine is not here): a camera that keeps its settings and
// maps points between world and viewport with a plain perspective projection. Nothing is rendered.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float depth;
        public int cullingMask = -1;
        public int eventMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public bool isOrthoGraphic
        {
            get { return orthographic; }
            set { orthographic = value; }
        }

        public float aspect
        {
            // Taken from the screen size alone, even with a targetTexture, which Unity would use
            // instead.
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = Mathf.Max(1, Screen.width);
            float h = Mathf.Max(1, Screen.height);
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x / w, position.y / h, 1f));
            // The ray starts at the camera's position (on its plane when orthographic), not on the
            // near clip plane as Unity's does.
            Vector3 origin = orthographic ? far - transform.forward : transform.position;
            return new Ray(origin, (far - origin).normalized);
        }
    }
}
