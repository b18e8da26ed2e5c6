using SongsOfConquest.Client.UI;
using System;
using Cinemachine;
using UnityEngine;
namespace SongsOfConquest.Utilities
{
    /// <summary>
    /// Used to store a global referenece to the camera brain. Any script can request the active brain and query its state.
    /// One use case is similar to Unity.CurrentCamera.Current, allowing you to raycast to a position on the map.
    /// </summary>
    public interface ICameraLookup
    {
        /// <summary>
        /// The brain is set through SetBrain, which passes a wrapper. Lookups made before that have
        /// no brain to return.
        /// </summary>
        public CinemachineBrain GetBrain();
        public ICamera GetBrainCamera();
        public void SetBrain(CinemachineCameraBrainWrapper brain);
        /// <summary>
        /// The virtual camera that is live on the brain right now.
        /// </summary>
        public ICinemachineCamera ActiveVirtualCamera { get; }

        /// <summary>
        /// Raised after SetBrain. Use it to wait for the brain.
        /// </summary>
        public Action OnBrainSet { get; set; }
    }
}
