// Stand-in for Cinemachine's brain: the highest-priority active virtual camera is live; a change starts a blend, and LateUpdate advances it and moves the Camera there.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    // A blend from CamA to CamB; with no CamA (nothing to blend from) it is complete at once.
    public class CinemachineBlend
    {
        public CinemachineBlend(ICinemachineCamera a, ICinemachineCamera b, float duration, float t)
        {
            CamA = a;
            CamB = b;
            Duration = duration;
            TimeInBlend = t;
        }

        public ICinemachineCamera CamA { get; set; }

        public ICinemachineCamera CamB { get; set; }

        public float TimeInBlend { get; set; }

        public float Duration { get; set; }

        public bool IsComplete => CamA == null || Duration <= 0f || TimeInBlend >= Duration;

        // Ease-in-out weight of CamB, 0 to 1.
        public float BlendWeight => IsComplete ? 1f : Mathf.SmoothStep(0f, 1f, TimeInBlend / Duration);
    }

    [DisallowMultipleComponent]
    public class CinemachineBrain : MonoBehaviour
    {
        private class BrainFrame
        {
            public CinemachineBlend blend = new CinemachineBlend(null, null, 0f, 0f);
        }

        [SerializeField]
        private float m_DefaultBlendTime = 2f;

        // Frame 0 is the brain's own frame; its blend is the one in progress.
        private readonly List<BrainFrame> mFrameStack = new List<BrainFrame> { new BrainFrame() };

        private CinemachineVirtualCamera m_Active;

        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                Refresh();
                return m_Active;
            }
        }

        // Picks the live camera (ties go to the newest); returns true when it changed, which starts a blend from the old one.
        private bool Refresh()
        {
            CinemachineVirtualCamera.s_All.RemoveAll(v => v is null || !v.IsAlive);
            CinemachineVirtualCamera best = null;
            foreach (CinemachineVirtualCamera vcam in CinemachineVirtualCamera.s_All)
            {
                if (vcam.isActiveAndEnabled && (best == null || vcam.Priority >= best.Priority))
                {
                    best = vcam;
                }
            }
            if (ReferenceEquals(best, m_Active))
            {
                return false;
            }
            CinemachineBlend blend = mFrameStack[0].blend;
            blend.CamA = m_Active != null ? m_Active : null;
            blend.CamB = best;
            blend.Duration = m_DefaultBlendTime;
            blend.TimeInBlend = 0f;
            m_Active = best;
            return true;
        }

        private void LateUpdate()
        {
            CinemachineBlend blend = mFrameStack[0].blend;
            if (!Refresh() && !blend.IsComplete)
            {
                blend.TimeInBlend += Time.deltaTime;
            }
            if (m_Active == null)
            {
                return;
            }

            var from = blend.CamA as CinemachineVirtualCamera;
            bool blending = from != null && !blend.IsComplete;
            float weight = blend.BlendWeight;
            Transform target = m_Active.transform;
            transform.position = blending ? Vector3.Lerp(from.transform.position, target.position, weight) : target.position;
            transform.rotation = blending ? Quaternion.Slerp(from.transform.rotation, target.rotation, weight) : target.rotation;

            Camera output = GetComponent<Camera>();
            if (output != null)
            {
                LensSettings lens = m_Active.m_Lens;
                output.orthographicSize = blending ? Mathf.Lerp(from.m_Lens.OrthographicSize, lens.OrthographicSize, weight) : lens.OrthographicSize;
                output.fieldOfView = blending ? Mathf.Lerp(from.m_Lens.FieldOfView, lens.FieldOfView, weight) : lens.FieldOfView;
            }
        }
    }
}
