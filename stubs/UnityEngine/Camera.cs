// Stand-in for Unity's Camera and Light: a camera gives rays through screen points but renders nothing; a light keeps its settings.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = Screen.width, h = Screen.height;
            Vector3 local = new Vector3((2f * pos.x / w - 1f) * tan * w / h, (2f * pos.y / h - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public void Render() { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f, range = 10f;
        public Color color = Color.white;
    }
}
