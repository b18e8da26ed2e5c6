// Stand-in for mod.io's ModIOBrowser.Browser: the mod browser component in its prefab (no browser UI here).
using UnityEngine;

namespace ModIOBrowser
{
    public class Browser : MonoBehaviour
    {
    }
}
