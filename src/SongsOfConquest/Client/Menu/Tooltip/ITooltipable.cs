using System;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Tooltip
{
    /// <summary>
    /// Object that supports displaying details as a tooltip
    /// </summary>
    public interface ITooltipable
    {
        /// <summary>
        /// Get the details to display in the tooltip panel
        /// </summary>
        /// <returns>the details for this object</returns>
        public IDetails GetDetails(Vector2 mousePosition);

        /// <summary>
        /// Gets details that should be shown at the same time as the primary details.
        /// </summary>
        public IDetails[] GetAllSecondaryDetails(Vector2 mousePosition);

        /// <summary>
        /// Gets an optional, to-be-defined, integrated tooltip for this item. If this tooltip has an integrated tooltip, that one will be used instead and the default tooltip will not be shown.
        /// </summary>
        public IntegratedTooltip? IntegrateTooltip => null;

        /// <summary>
        /// Occurs when the tooltip is shown a response for this object
        /// </summary>
        public void OnToolTipShown();

        /// <summary>
        /// Occurs when the tooltip is hidden as a response for this object
        /// </summary>
        public void OnToolTipHidden();
    }
}
