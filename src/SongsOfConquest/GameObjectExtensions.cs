using System.Text;
using UnityEngine;

namespace SongsOfConquest
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The names from the scene root down to this object, joined by "/", e.g. "Canvas/Panel/Button".
        /// </summary>
        public static string GetScenePath(this GameObject gameObject)
        {
            var path = new StringBuilder(gameObject.name);
            for (var parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                path.Insert(0, parent.name + "/");
            }

            return path.ToString();
        }

        /// <summary>
        /// Returns the component already on the object, or adds one.
        /// </summary>
        public static T AddComponentIfMissing<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
