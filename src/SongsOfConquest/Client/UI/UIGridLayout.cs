/*
 * Sets a GridLayoutGroup on the same object to a fixed number of columns or rows, and fetches and
 * caches the component on first use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public class UIGridLayout: MonoBehaviour, IUIGridLayout
    {
        private GridLayoutGroup _gridLayout;

        private GridLayoutGroup GetGridLayout()
        {
            if (_gridLayout == null)
            {
                _gridLayout =  gameObject.GetComponent<GridLayoutGroup>();
            }

            return _gridLayout;
        }

        public void SetColumnCount(int count)
        {
            var group = GetGridLayout();
            // The constraint mode decides what constraintCount means, so the last call wins:
            // SetColumnCount(3) followed by SetRowCount(2) leaves a grid fixed at two rows.
            group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            group.constraintCount = count;
        }

        public void SetRowCount(int count)
        {
            var group = GetGridLayout();
            group.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            group.constraintCount = count;
        }
    }
}
