/*
 * Posts a Wwise sound event when played. Initialization defaults the target object to the owner
 * when Active and builds an EventController for EventName on that target. Each play posts that
 * controller.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using Fennelia.Sound;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackPath("LavaJuice/WwiseSound")]
    [FeedbackHelp("This feedback will tell wwise to play a sound")]
    public class MMFeedbackWwiseSound : MMFeedback {
        
        [Header("Sound")]
        public GameObject Target;
        public string EventName;
        
        private EventController _eventController;
        
        protected override void CustomInitialization(GameObject owner) {
            base.CustomInitialization(owner);
            if (Active && Target == null) {
                Target = owner;
            }
            // Built whether or not the feedback is Active, using whatever Target holds at this
            // point.
            _eventController = new EventController(EventName, Target, null, false);
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0F) {
            _eventController.Post();
        }
    }
}
