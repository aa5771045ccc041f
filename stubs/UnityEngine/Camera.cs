// Stand-in for UnityEngine.Camera: an orthographic camera that maps screen and viewport points to the world; nothing renders.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>The enabled camera tagged MainCamera; every scene held one, so a blank one is made when none is found.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                var made = new GameObject("Main Camera") { tag = "MainCamera" };
                made.transform.position = new Vector3(0, 0, -10);
                return made.AddComponent<Camera>();
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            Vector3 at = transform.position;
            return new Vector3(at.x + (p.x - 0.5f) * 2f * halfWidth, at.y + (p.y - 0.5f) * 2f * halfHeight, at.z + p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
        }
    }
}
