/*
 * Deactivates its own object on enable unless the "enableBlood" preference is 1, which is also the
 * default.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class BloodToggleBehaviour : MonoBehaviour
    {
        private void OnEnable()
        {
            bool bloodEnabled = PlayerPrefs.GetInt("enableBlood", 1) == 1;
            gameObject.SetActive(bloodEnabled);
        }
    }
}
