/*
 * A mutable struct of title, description, icon and active flag; as a value type, edits to a copy
 * leave the original unchanged.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Common.Details
{
    public struct DetailsSidePanelDescription
    {
        public string Title;
        public string Description;
        public Sprite Icon;
        public bool IsActive;
    }
}
