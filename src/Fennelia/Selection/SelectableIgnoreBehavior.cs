/*
 * Marker component: OutlineHelper skips renderers with this on themselves or any ancestor.
 */
using UnityEngine;

namespace Fennelia.Selection
{
    public class SelectableIgnoreBehavior : MonoBehaviour
    {
    }
}
