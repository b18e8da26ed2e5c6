/*
 * Inspector data for a fixed tooltip placement: a Use flag that is on by default, a RectTransform
 * used as the gamepad location, and the anchors to try in order.
 */
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Tooltip
{
    public class StaticTooltipLocation : MonoBehaviour
    {
        [SerializeField] private RectTransform _gamepadLocation;
        [Tooltip("The first successful anchor will be picked")]
        [SerializeField] private TooltipAnchor[] _desiredAnchors;

        public bool Use { get; set; } = true;
        public RectTransform GamepadLocation
        {
            get => _gamepadLocation;
            set => _gamepadLocation = value;
        }
        public TooltipAnchor[] DesiredAnchors
        {
            get => _desiredAnchors;
            set => _desiredAnchors = value;
        }
    }
}
