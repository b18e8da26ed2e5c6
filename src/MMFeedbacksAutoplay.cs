/*
 * Plays the assigned MMFeedbacks sequence once, when the component starts.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

[RequireComponent(typeof(MMFeedbacks))]
public class MMFeedbacksAutoplay : MonoBehaviour
{
    [SerializeField]
    private MMFeedbacks _mmFeedbacks;

    void Start()
    {
        _mmFeedbacks.PlayFeedbacks();
    }
}
