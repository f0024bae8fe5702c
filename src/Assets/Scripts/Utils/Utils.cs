using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// Maths on the arena plane (XZ)
    /// </summary>
    public static class Utils
    {
        public static float SqrDistance(float x1, float z1, float x2, float z2)
        {
            float dx = x2 - x1;
            float dz = z2 - z1;
            return dx * dx + dz * dz;
        }

        // Rotates position around center on the XZ plane, y is kept
        public static Vector3 rotateXZPosition(Vector3 position, float angleRadians, Vector3 center)
        {
            float cos = Mathf.Cos(angleRadians);
            float sin = Mathf.Sin(angleRadians);
            float dx = position.x - center.x;
            float dz = position.z - center.z;
            return new Vector3(center.x + dx * cos - dz * sin, position.y, center.z + dx * sin + dz * cos);
        }
    }
}
