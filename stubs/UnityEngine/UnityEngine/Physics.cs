// Stand-in for UnityEngine.Physics: a world with no colliders, so a ray hits nothing.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance)
        {
            return 0;
        }
    }
}
