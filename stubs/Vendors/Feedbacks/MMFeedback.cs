// Stand-in for MoreMountains.Feedbacks.MMFeedback: one feedback component whose Custom* hooks run when its MMFeedbacks initializes, plays, stops or resets it.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public abstract class MMFeedback : MonoBehaviour
    {
        public bool Active = true;
        public string Label = "MMFeedback";

        public GameObject Owner { get; private set; }

        public virtual void Initialization(GameObject owner)
        {
            Owner = owner;
            CustomInitialization(owner);
        }

        /// <summary>
        /// Unlike the real MMFeedback, this Play has no timing, delay, chance or cooldown checks,
        /// so an active feedback plays at once.
        /// </summary>
        public virtual void Play(Vector3 position, float feedbacksIntensity = 1.0f)
        {
            if (Active)
            {
                CustomPlayFeedback(position, feedbacksIntensity);
            }
        }

        public virtual void Stop(Vector3 position, float feedbacksIntensity = 1.0f)
        {
            CustomStopFeedback(position, feedbacksIntensity);
        }

        public virtual void ResetFeedback()
        {
            CustomReset();
        }

        protected virtual void CustomInitialization(GameObject owner)
        {
        }

        protected abstract void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1.0f);

        protected virtual void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1.0f)
        {
        }

        protected virtual void CustomReset()
        {
        }
    }
}
