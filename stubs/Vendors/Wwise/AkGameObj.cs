// Stand-in for Wwise's AkGameObj: marks an object registered with the sound engine; unregisters it when destroyed.
using UnityEngine;

public class AkGameObj : MonoBehaviour
{
    private void OnDestroy()
    {
        AkSoundEngine.UnregisterGameObj(gameObject);
    }
}
