// Stands in for Unity's Camera; not Unity itself. Nothing is drawn: it only keeps the projection and maps screen points.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float FieldOfView = 60f, Near = 0.3f, Far = 1000f;

        Matrix4x4? _projection;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The pixel rect's width over its height.
        public float aspect => rect.width * Screen.width / (rect.height * Screen.height);

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        // Kept as set until ResetProjectionMatrix; else the perspective of the pixel rect's aspect.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                float f = 1f / (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
                var p = new Matrix4x4();
                p[0, 0] = f / aspect;
                p[1, 1] = f;
                p[2, 2] = -(Far + Near) / (Far - Near);
                p[2, 3] = -2f * Far * Near / (Far - Near);
                p[3, 2] = -1f;
                return p;
            }
            set => _projection = value;
        }

        public void ResetProjectionMatrix()
        {
            _projection = null;
        }

        // From the near plane through the far plane under the pixel, in the camera's rect.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = (pos.x - rect.x * Screen.width) / (rect.width * Screen.width) * 2f - 1f;
            float ny = (pos.y - rect.y * Screen.height) / (rect.height * Screen.height) * 2f - 1f;
            Matrix4x4 inverse = projectionMatrix.inverse;
            Vector3 near = ViewToWorld(inverse.MultiplyPoint(new Vector3(nx, ny, -1f), out _));
            Vector3 far = ViewToWorld(inverse.MultiplyPoint(new Vector3(nx, ny, 1f), out _));
            return new Ray(near, far - near);
        }

        // Where a world point is drawn in screen pixels, z its distance ahead; null behind the camera.
        internal Vector3? WorldToScreen(Vector3 world)
        {
            Vector3 local = transform.InverseTransformPoint(world);
            Vector3 ndc = projectionMatrix.MultiplyPoint(new Vector3(local.x, local.y, -local.z), out float w);
            if (w <= 0f) return null;
            return new Vector3((rect.x + (ndc.x + 1f) / 2f * rect.width) * Screen.width,
                               (rect.y + (ndc.y + 1f) / 2f * rect.height) * Screen.height, local.z);
        }

        // View space looks down -z; the camera's transform looks down +z.
        Vector3 ViewToWorld(Vector3 view) => transform.TransformPoint(new Vector3(view.x, view.y, -view.z));
    }
}
