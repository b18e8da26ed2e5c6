/*
 * Tracks the current Cinemachine brain wrapper supplied through SetBrain and hands it out either
 * as the raw CinemachineBrain, as an ICamera, or via its active virtual camera; before SetBrain
 * runs, these getters return null.
 */
using System;
using Cinemachine;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public class CameraLookup : ICameraLookup
    {
        private CinemachineCameraBrainWrapper _cameraBrain;

        public Action OnBrainSet { get; set; }

        public CinemachineBrain GetBrain()
        {
            return _cameraBrain?.GetBrainBehavior();
        }
        
        public ICamera GetBrainCamera()
        {
            return _cameraBrain;
        }

        public void SetBrain(CinemachineCameraBrainWrapper brain)
        {
            _cameraBrain = brain;
            // Listeners run after the field is assigned, so handlers calling GetBrain see the new
            // brain.
            OnBrainSet.SafeInvoke();
        }

        public ICinemachineCamera ActiveVirtualCamera => GetBrain()?.ActiveVirtualCamera;
    }
}
