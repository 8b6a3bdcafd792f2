using UnityEngine;

namespace Common
{
    public static class Utils
    {
        /// <summary>The UI's virtual screen: the reference width, with the device's aspect ratio.</summary>
        public static Vector2 UIScreenSize => new Vector2(ReferenceWidth, ReferenceWidth * Screen.height / Screen.width);

        private const float ReferenceWidth = 1080f;

        public static Vector2 InputToVirtualCoords(Vector3 screenPosition) =>
            new Vector2(screenPosition.x / Screen.width * UIScreenSize.x, screenPosition.y / Screen.height * UIScreenSize.y);

        /// <summary>Squared distance on the ground plane (x/z).</summary>
        public static float PlaneDistSquared(Vector3 a, Vector3 b)
        {
            var dx = a.x - b.x;
            var dz = a.z - b.z;
            return dx * dx + dz * dz;
        }

        public static bool PlaneDistCloser(Vector3 a, Vector3 b, float distance) => PlaneDistSquared(a, b) < distance * distance;

        /// <summary>The point of the line through a and b that is closest to p.</summary>
        public static Vector2 GetProjection(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var t = Vector2.Dot(p - a, ab) / ab.sqrMagnitude;
            return a + ab * t;
        }
    }
}
