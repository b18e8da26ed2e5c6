/*
 * Puts the object first among its siblings at Start and again at the end of that frame, which
 * returns it to first place if siblings were added or reordered later in the frame.
 */
using System.Collections;
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public class SetAsFirstSibling : MonoBehaviour
    {
        // ==================== MonoBehaviours ====================
        private IEnumerator Start()
        {
            transform.SetAsFirstSibling();

            yield return new WaitForEndOfFrame();

            transform.SetAsFirstSibling();
        }
    }
}
