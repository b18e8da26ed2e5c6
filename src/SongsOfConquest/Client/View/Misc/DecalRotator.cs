/*
 * Gives the decal a random whole-degree spin from 0 to 359 about Z, with X fixed at 90.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
	public class DecalRotator : MonoBehaviour
	{
		// ==================== MonoBehaviours ====================

		private void Start()
		{
			var angle = new Vector3(90, 0, Random.Range(0, 360));
			transform.eulerAngles = angle;
		}
	}
}
