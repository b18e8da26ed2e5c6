// Stand-in for MoreMountains.Feedbacks.MMFeedbacks: the component that initializes, plays, stops and resets its list of feedbacks.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        // Left empty, the list is filled with the MMFeedback components on this object, as the inspector does.
        public List<MMFeedback> Feedbacks = new List<MMFeedback>();

        private bool _initialized;

        public virtual void Initialization(GameObject owner)
        {
            if (Feedbacks.Count == 0)
            {
                Feedbacks.AddRange(GetComponents<MMFeedback>());
            }
            _initialized = true;
            foreach (MMFeedback feedback in Feedbacks)
            {
                if (feedback != null)
                {
                    feedback.Initialization(owner);
                }
            }
        }

        public virtual void PlayFeedbacks() => PlayFeedbacks(transform.position);

        // Feedbacks not yet initialized are initialized with this object as their owner first.
        public virtual void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1.0f)
        {
            if (!_initialized)
            {
                Initialization(gameObject);
            }
            foreach (MMFeedback feedback in Feedbacks.ToArray())
            {
                if (feedback != null)
                {
                    feedback.Play(position, feedbacksIntensity);
                }
            }
        }

        public virtual void StopFeedbacks()
        {
            foreach (MMFeedback feedback in Feedbacks.ToArray())
            {
                if (feedback != null)
                {
                    feedback.Stop(transform.position);
                }
            }
        }

        public virtual void ResetFeedbacks()
        {
            foreach (MMFeedback feedback in Feedbacks.ToArray())
            {
                if (feedback != null)
                {
                    feedback.ResetFeedback();
                }
            }
        }
    }
}
