using UnityEngine;

namespace Fennelia.Utilities
{
    /// <summary>
    /// ITime over Unity's Time: the scaled time of the last frame.
    /// </summary>
    public class UnityTime : ITime
    {
        public float DeltaTime => Time.deltaTime;
    }
}
