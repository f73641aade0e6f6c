// Stand-in for UnityEngine.Camera (Unity engine): an orthographic view centred on the camera's
// transform, orthographicSize world units from the centre to the top edge, over the screen (or its
// target texture). Nothing is drawn; each frame's render step tells the objects in view that they
// are being rendered (OnWillRenderObject). Perspective projection is not modelled.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private RenderTexture m_TargetTexture;

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        // The first enabled camera tagged MainCamera, or null.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.Live<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // The enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Camera camera in Engine.Live<Camera>())
                {
                    if (camera.enabled)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        // The pixel size of what the camera draws into: its target texture, else the screen.
        private float PixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        private float PixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        private float HalfHeight
        {
            get { return m_OrthographicSize; }
        }

        private float HalfWidth
        {
            get { return m_OrthographicSize * PixelWidth / PixelHeight; }
        }

        // Screen pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / HalfWidth + 1f) * 0.5f * PixelWidth,
                (local.y / HalfHeight + 1f) * 0.5f * PixelHeight,
                local.z);
        }

        // The inverse of WorldToScreenPoint: the world point at the pixel, position.z in front of
        // the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3(
                (position.x / PixelWidth * 2f - 1f) * HalfWidth,
                (position.y / PixelHeight * 2f - 1f) * HalfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }

        // Whether a box of the given half size centred at the point overlaps the view.
        private bool Sees(Vector3 position, Vector2 halfSize)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return System.Math.Abs(local.x) <= HalfWidth + halfSize.x
                && System.Math.Abs(local.y) <= HalfHeight + halfSize.y;
        }

        // The render step of the frame loop (called by Engine.Step): each enabled camera sends
        // OnWillRenderObject once to each active object with an enabled renderer (or world text) in
        // its view. A renderer counts as a one-unit square scaled by its transform, as a sprite of
        // one world unit would be (the art, and so the real size, is not here).
        internal static void RenderStep()
        {
            List<Component> drawn = new List<Component>();
            foreach (Renderer renderer in Engine.Live<Renderer>())
            {
                if (renderer.enabled)
                {
                    drawn.Add(renderer);
                }
            }
            foreach (TMPro.TextMeshPro text in Engine.Live<TMPro.TextMeshPro>())
            {
                if (text.enabled)
                {
                    drawn.Add(text);
                }
            }

            foreach (Camera camera in allCameras)
            {
                HashSet<GameObject> told = new HashSet<GameObject>();
                foreach (Component component in drawn)
                {
                    // An earlier callback may have destroyed the object.
                    if (component == null || told.Contains(component.gameObject))
                    {
                        continue;
                    }
                    Vector3 scale = component.transform.lossyScale;
                    Vector2 halfSize = new Vector2(System.Math.Abs(scale.x) * 0.5f, System.Math.Abs(scale.y) * 0.5f);
                    if (camera.Sees(component.transform.position, halfSize))
                    {
                        told.Add(component.gameObject);
                        Engine.Send(component, "OnWillRenderObject");
                    }
                }
            }
        }
    }
}
