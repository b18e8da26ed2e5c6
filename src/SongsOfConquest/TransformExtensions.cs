/*
 * Extension helpers that search a transform's hierarchy and adjust local transforms. GetNameNode
 * builds on FindChildWithTag and, when asked, creates a two-level child pair; the outer node's
 * name later lets it recognise a node it created itself. The tag and name searches return the last
 * match in GetComponentsInChildren order, while the recursive name search returns the first match
 * breadth-first.
 */
using System.Collections.Generic;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest
{
    public static class TransformExtensions
    {
        public static Transform GetNameNode(this ITransform transform, bool forceCreate, out bool wasForceCreated, Vector3? offset = null)
        {
            return transform.MonoTransform.GetNameNode(forceCreate, out wasForceCreated, offset);
        }
        
        public static Transform GetNameNode(this Transform transform, bool forceCreate, out bool wasForceCreated, Vector3? offset = null)
        {
            // With no offset given, a created name node sits 1.5 units above its billboard parent.
            Vector3 offsetHeight = offset ?? new Vector3(0, 1.5f, 0);
            Transform tr = transform.FindChildWithTag("NameNode");
            wasForceCreated = false;
            // Only a missing node with forceCreate set builds anything; with forceCreate false, a
            // missing node comes back as null.
            if (!tr && forceCreate)
            {
                // First create an node for handling billboard offsets and then one
                // for the UN name node
                var rootNode = new GameObject("ForceCreatedBillboard");
                rootNode.transform.SetParent(transform);
                rootNode.transform.localPosition = Vector3.zero;

                var newNode = new GameObject("NameNode");
                newNode.transform.SetParent(rootNode.transform);
                tr = newNode.transform;
                tr.tag = "NameNode";
                tr.localPosition = offsetHeight;

                wasForceCreated = true;
            }
            else if (tr && tr.parent.name == "ForceCreatedBillboard")
            {
                // A node found under a parent named ForceCreatedBillboard is reported as
                // force-created too, so repeat calls agree with the call that created it.
                wasForceCreated = true;
            }

            return tr;
        }
 
        public static Transform FindChildWithTag(this Transform transform, string name)
        {
            Transform result = null;
            // GetComponentsInChildren includes this transform itself, and the loop keeps scanning
            // after a hit, so the last matching transform is the one returned.
            foreach (Transform tr in transform.GetComponentsInChildren<Transform>())
            {
                if (tr.tag.Equals(name))
                {
                    result = tr;
                }
            }
 
            return result;
        }
        
        public static Transform FindChildWithName(this Transform transform, string name)
        {
            Transform result = null;
            foreach (Transform tr in transform.GetComponentsInChildren<Transform>())
            {
                if (tr.name.Equals(name))
                {
                    result = tr;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Breadth-first: the root is tested first, then each depth level in turn, so the
        /// shallowest match wins. Iterating a Transform enumerates its direct children, including
        /// inactive ones.
        /// </summary>
        public static Transform FindChildWithNameRecursively(this Transform transform, string name)
        {
            Queue<Transform> transformQueue = new Queue<Transform>();
            transformQueue.Enqueue(transform);
            
            while (transformQueue.Count > 0)
            {
                Transform current = transformQueue.Dequeue();
                if (current.name == name)
                {
                    return current;
                }
                
                foreach (Transform child in current)
                {
                    transformQueue.Enqueue(child);
                }
            }

            return null;
        }
        
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
        
        public static void SetTeamColorIndex(this IUITransform transform, int teamColorIndex)
        {
            ITeamColorNode[] teamColorNodes =
                transform.MonoTransform.GetComponentsInChildren<ITeamColorNode>();
            foreach (ITeamColorNode teamColorNode in teamColorNodes)
            {
                teamColorNode.Color = teamColorIndex;
            }
        }
        
        public static void SetFlipped(this IUITransform transform, bool isFlipped) 
        { 
            // Taking the absolute value first makes the result depend only on isFlipped: an x
            // scale of -2 becomes 2 when unflipped and -2 when flipped, however often this is
            // called.
            transform.Scale = new Vector3(Mathf.Abs(transform.Scale.x) * (isFlipped ? -1 : 1),
                transform.Scale.y,
                transform.Scale.z);
        }
    }
}
