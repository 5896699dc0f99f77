// Stand-in for Unity's Camera: an orthographic view, unturned, centred on its object and looking
// along z, that maps screen pixels (Screen.width x Screen.height, y up) to the world and back.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize = 5;

        /// <summary>The first enabled camera of the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled)
                        return camera;
                return null;
            }
        }

        private float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + new Vector3((position.x - Screen.width / 2f) * UnitsPerPixel, (position.y - Screen.height / 2f) * UnitsPerPixel, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / UnitsPerPixel + Screen.width / 2f, offset.y / UnitsPerPixel + Screen.height / 2f, offset.z);
        }
    }
}
