/*
 * Video playback contract. Play starts a streaming-assets path and can report start, stop and
 * errors through a handler, while volume, rate and subtitle state are exposed as members.
 */
namespace SongsOfConquest.Client
{
    public enum VideoEventType
    {
        None,
        StartedPlaying,
        StoppedPlaying
    }

    public enum VideoError
    {
        None,
        LoadFailed,
        DecodeFailed
    }

    public delegate void VideoEventHandler(IVideoPlayer videoPlayer, VideoEventType eventType, VideoError error);


    public interface IVideoPlayer
    {
        /// <summary>
        /// eventHandler defaults to null, so callers may omit it.
        /// </summary>
        void Play(string streamingAssetsPath, VideoEventHandler eventHandler = null);

        void Stop();

        float AudioVolume { get; set; }

        float PlaybackRate { get; set; }

        int CurrentSubtitleIndex { get; }

        string CurrentSubtitleTextKey { get; }
    }
}
