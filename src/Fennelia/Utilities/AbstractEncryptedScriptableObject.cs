using UnityEngine;

namespace Fennelia.Utilities
{
    /// <summary>
    /// A settings asset whose settings object is shipped encrypted (key, IV and payload text
    /// assets) rather than as the asset itself.
    /// </summary>
    public abstract class AbstractEncryptedScriptableObject : ScriptableObject
    {
        protected abstract object SettingsObject { get; }
    }
}
