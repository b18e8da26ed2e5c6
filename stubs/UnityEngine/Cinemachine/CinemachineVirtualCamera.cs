// Stand-in for Cinemachine's virtual camera: a prioritised camera pose with lens settings that the brain picks up.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }

        int Priority { get; set; }
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public Vector2 LensShift;
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        // Every virtual camera made, oldest first; the brain chooses among the live, active and enabled ones.
        // (Kept from the constructor: the engine stand-in sends no messages to types of its own assembly.)
        internal static readonly List<CinemachineVirtualCamera> s_All = new List<CinemachineVirtualCamera>();

        [SerializeField]
        private int m_Priority = 10;

        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, OrthographicSize = 5f };

        public CinemachineVirtualCamera()
        {
            s_All.Add(this);
        }

        public string Name => name;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }
    }
}
