using UnityEngine;

namespace Fennelia.Utils
{
    public static class BoundsExtensions
    {
        /// <summary>
        /// Compute the minimum distance from a specified point to a specified bounds.
        /// </summary>
        /// <param name="bounds">The bounds.</param>
        /// <param name="point">The point.</param>
        /// <returns>Minimum distance squared from the point to the nearest face of the bounds.</returns>
        private static float GetMinDistanceFromPointSquared(this Bounds bounds, Vector3 point)
        {
            // Clamps the point onto the box one axis at a time. An axis adds nothing when the
            // point lies inside its range. For example, bounds min (0,0,0), max (1,1,1) and point
            // (3,0.5,-2) give 2²+0+2² = 8.
            var boundsMin = bounds.min;
            var boundsMax = bounds.max;
            var distance = 0f;
            if (point.x < boundsMin.x) {
                var dx = point.x - boundsMin.x;
                distance += dx * dx;
            } else if (point.x > boundsMax.x) {
                var dx = point.x - boundsMax.x;
                distance += dx * dx;
            }
            if (point.y < boundsMin.y) {
                var dy = point.y - boundsMin.y;
                distance += dy * dy;
            } else if (point.y > boundsMax.y) {
                var dy = point.y - boundsMax.y;
                distance += dy * dy;
            }
            if (point.z < boundsMin.z) {
                var dz = point.z - boundsMin.z;
                distance += dz * dz;
            } else if (point.z > boundsMax.z) {
                var dz = point.z - boundsMax.z;
                distance += dz * dz;
            }
            return distance;
        }

        /// <summary>
        /// Determines whether a bounds intersects a bounding sphere. 
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="sphereCenter">the center of the sphere.</param>
        /// <param name="sphereRadiusSquared">the radius of the sphere (squared).</param>
        /// <returns>true if the bounds intersect the sphere, false otherwise.</returns>
        public static bool IntersectsWithSphere(this Bounds bounds, Vector3 sphereCenter, float sphereRadiusSquared)
        {
            // Working with squares avoids a square root. Pass radius², so a radius of 3 is passed
            // as 9. Touching counts as intersecting.
            return GetMinDistanceFromPointSquared(bounds, sphereCenter) <= sphereRadiusSquared;
        }

        /// <summary>
        /// Create a bounds that tightly contains a given bounding sphere.
        /// </summary>
        /// <param name="sphereCenter">the center of the sphere.</param>
        /// <param name="sphereRadius">the radius of the sphere.</param>
        /// <returns>a new bounds.</returns>
        public static Bounds CreateFromSphere(Vector3 sphereCenter, float sphereRadius)
        {
            // Gives an axis-aligned cube of side 2r centred on the sphere, so a radius of 1.5
            // gives a size of (3,3,3).
            var sphereDiameter = sphereRadius * 2;
            return new Bounds(sphereCenter, new Vector3(sphereDiameter, sphereDiameter, sphereDiameter));
        }
    }
}
