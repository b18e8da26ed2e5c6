/*
 * Abstracts a scene object's transform: local and world position and rotation, scale and size,
 * sibling order, parent, recoloring, destruction and cloning through Instantiate. It extends
 * IPoolable, so every transform also carries the Active flag pools use, and MonoTransform exposes
 * the Unity Transform underneath.
 */
#region

using System;
using Fennelia.Utilities;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface ITransform : IPoolable
    {
        /// <summary>
        /// A settable Action, so = replaces any handler already attached; combine with += to keep
        /// others.
        /// </summary>
        Action OnWasDestroyed { get; set; }
        String Name { get; set; }
        Transform MonoTransform { get; }
        Vector3 LocalPosition { get; set; }
        Vector3 Position { get; set; }
        Vector3 Size { get; set; }
        Vector3 Scale { get; set; }
        Quaternion Rotation { get; set; }
        Quaternion LocalRotation { get; set; }
        Vector3 Forward { get; }
        void MakeLastSibling();
        void MakeFirstSibling();
        void SetSiblingIndex(int index);
        void Recolor(ColorCollection collection, bool includeChildren = true);
        void Recolor(Color primary, Color secondary, Color tertiary, bool includeChildren = true);
        void Destroy();
        void DestroyAllChildren(bool onlyDestroyActive = false);
        int ChildCount { get; }
        ITransform Parent { get; set; }

        ITransform Instantiate(ITransform parent = null);

        T GetComponent<T>();
        T GetComponentInChildren<T>();
    }
}
