/*
 * Plays named clips of a SpriteAnimation and reports progress through callbacks: completion,
 * triggers, each new frame index, named events, and the start and end of clips by name. Play takes
 * a clip name and returns a bool, and Has, GetAllClips and CurrentClipName let callers check names
 * first. Visibility, sorting order, flip, color, alpha and offset sit beside playback control, and
 * GetLayer returns an ISpriteLayer by name for per-layer changes.
 */
#region

using System;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.View.Animation
{
    public interface ISpriteAnimator
    {
        Action OnComplete { get; set; }
        Action OnTrigger { get; set; }
        Action<int> OnNewFrame { get; set; }

        Action<String> OnEventTrigger { get; set; }
        Action<String> OnAnimationStarted { get; set; }
        Action<String> OnAnimationCompleted { get; set; }

        bool Visible { get; set; }

        SpriteAnimation Animation { get; set; }
        Transform DefaultSpriteTransform { get; }
        Vector3 Offset { get; set; }

        float FrameRateMultiplier { get; set; }
        int SortingOrder { get; set; }
        bool FlipX { get; set; }
        Color Color { get; set; }
        float Alpha { get; set; }
        bool IsPlaying { get; }

        bool Play(String clip);
        void Stop();
        void Pause();
        void Unpause();

        bool Has(String clip);
        String CurrentClipName { get; }
        String[] GetAllClips();
        String Name { get; }

        ISpriteLayer GetLayer(string layerName);
        int GetNumberOfTriggers(string clipName);
        bool IsLooping(string clipName);
        Sprite CollisionSprite { get; }
        int CurrentFrameIndex { get; }
        int FrameCount { get; }
        bool IsClipLooping(string clip);
        float EstimatedClipLength(string clip);
    }
}
