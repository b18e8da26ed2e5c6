/*
 * Each frame, rebuilds the list of direct children and reorders them by local Y, so added or
 * removed children are picked up at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public class SiblingSorter : MonoBehaviour
    {
        // ==================== Private Fields ====================
        private List<Transform> _childList = new List<Transform>();
        // ==================== Public Methods ====================
        public void Sort()
        {
            // The list is sorted by ascending Y and each child is moved to the front in turn, so
            // the highest Y ends up first; children at Y 3, 1 and 2 end in order 3, 2, 1.
            _childList.Sort((a, b) => a.localPosition.y.CompareTo(b.localPosition.y));
            for(int i = 0; i < _childList.Count; i++)
            {
                _childList[i].SetAsFirstSibling();
            }
        }
        // ==================== MonoBehaviours ====================
        private void Update()
        {
            UpdateChildList();
            Sort();
        }

        private void UpdateChildList()
        {
            _childList.Clear();

            foreach (Transform t in transform)
            {
                _childList.Add(t);
            }
        }
    }
}
