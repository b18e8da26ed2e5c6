/*
 * Wraps an AVPro MediaPlayer behind IVideoPlayer, playing a video located relative to
 * StreamingAssets and sideloading an .srt subtitle file of the same base name from the Cutscenes
 * folder. Initialize must run before any event can reach the handler, since it subscribes to the
 * player's event stream; Dispose removes that subscription. The _isActive flag and the single
 * stored handler are the shared state: player events are ignored while inactive, and Stop clears
 * the handler before calling it, so one playback reports StoppedPlaying at most once. Starting a
 * video while another is active stops the old one first, and its handler receives StoppedPlaying.
 */
using System;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine.Events;
using UnityEngine.Scripting;
using Zenject;

namespace SongsOfConquest.Client
{
    public class AVProVideoPlayer : IVideoPlayer, IInitializable, IDisposable
    {
        private readonly MediaPlayer _mediaPlayer;
        /// <summary>
        /// True from Play until Stop, whether Stop is called directly, by a new Play or on
        /// finishing; it gates both Stop and the event callback.
        /// </summary>
        private bool _isActive = false;
        private VideoEventHandler _eventHandler;

        [Preserve]
        public AVProVideoPlayer(MediaPlayer mediaPlayer)
        {
            _mediaPlayer = mediaPlayer;
        }

        public void Initialize()
        {
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
        }

        public void Dispose()
        {
            _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);
        }

        public void Play(string streamingAssetsPath, VideoEventHandler eventHandler)
        {
            if (string.IsNullOrEmpty(streamingAssetsPath))
            {
                // An empty path is rejected as well, also with ArgumentNullException.
                throw new ArgumentNullException(nameof(streamingAssetsPath));
            }

            if (_isActive)
            {
                // The previous handler receives StoppedPlaying here, before it is replaced below.
                Stop();
            }

            _isActive = true;
            _eventHandler = eventHandler;
            _mediaPlayer.OpenMedia(new MediaPath(streamingAssetsPath, MediaPathType.RelativeToStreamingAssetsFolder), true);
            
            _mediaPlayer.SideloadSubtitles = true;
            // For "Videos/Intro.mp4" this yields "Cutscenes/Intro.srt"; the folder and extension
            // of the video path are dropped.
            var subtitlesFile = $"Cutscenes/{Path.GetFileNameWithoutExtension(streamingAssetsPath)}.srt";
            _mediaPlayer.EnableSubtitles(new MediaPath(subtitlesFile, MediaPathType.RelativeToStreamingAssetsFolder));
        }

        public void Stop()
        {
            if (!_isActive)
            {
                return;
            }

            _isActive = false;
            _mediaPlayer.Stop();
            if (_eventHandler != null)
            {
                // The handler is cleared before it is called, so a Stop made from inside the
                // handler returns early and sends no second notification.
                var capturedHandler = _eventHandler;
                _eventHandler = null;
                capturedHandler(this, VideoEventType.StoppedPlaying, VideoError.None);
            }
        }

        /// <summary>
        /// Global audio volume for all channels.
        /// </summary>
        public float AudioVolume
        {
            get => _mediaPlayer.AudioVolume;
            set => _mediaPlayer.AudioVolume = value;
        }

        /// <summary>
        /// Set the video playback rate.
        /// Sets the rate at which the video plays back.
        /// Values greater than 1.0 increase the playback speed.
        /// Values less than 1.0 (but greater than 0.0) decrease playback speed.
        /// </summary>
        public float PlaybackRate
        {
            get => _mediaPlayer.PlaybackRate;
            set => _mediaPlayer.PlaybackRate = value;
        }

        public int CurrentSubtitleIndex => _mediaPlayer.Subtitles.GetSubtitleIndex();

        /// <summary>
        /// Always returns an english text key, regardless of the language
        /// that is playing in the video player.
        /// </summary>
        public string CurrentSubtitleTextKey => _mediaPlayer.Subtitles.GetSubtitleText();

        private void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            // Events arriving before any Play or after Stop are dropped.
            if (!_isActive)
            {
                return;
            }

            VideoError error;
            switch (errorCode)
            {
                case ErrorCode.LoadFailed:
                    error = VideoError.LoadFailed;
                    break;
                case ErrorCode.None:
                    if (eventType == MediaPlayerEvent.EventType.Started)
                    {
                        _eventHandler?.Invoke(this, VideoEventType.StartedPlaying, VideoError.None);
                    }
                    else if (eventType == MediaPlayerEvent.EventType.FinishedPlaying)
                    {
                        // Finishing stops as Stop does, so a later Stop or Play sends no second stop.
                        Stop();
                    }

                    return;
                case ErrorCode.DecodeFailed:
                    error = VideoError.DecodeFailed;
                    break;
                default:
                    // Error codes not mapped here throw instead of being reported to the handler.
                    throw new ArgumentOutOfRangeException(nameof(errorCode), errorCode, null);
            }

            // Errors are reported with VideoEventType.None and leave _isActive and the handler
            // unchanged.
            _eventHandler?.Invoke(this, VideoEventType.None, error);
        }
    }
}
