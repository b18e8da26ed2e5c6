// Stand-in for AVPro Video's small types: the player event, error codes, media paths, and the control/info/subtitle views.
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            SubtitleChange
        }
    }

    public enum MediaPathType
    {
        AbsolutePathOrURL,
        RelativeToStreamingAssetsFolder,
        RelativeToPersistentDataFolder
    }

    public class MediaPath
    {
        public string Path { get; }
        public MediaPathType PathType { get; }

        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        internal string GetResolvedFullPath()
        {
            switch (PathType)
            {
                case MediaPathType.RelativeToStreamingAssetsFolder:
                    return System.IO.Path.Combine(Application.streamingAssetsPath, Path);
                case MediaPathType.RelativeToPersistentDataFolder:
                    return System.IO.Path.Combine(Application.persistentDataPath, Path);
                default:
                    return Path;
            }
        }

        internal bool Exists() => !string.IsNullOrEmpty(Path) && File.Exists(GetResolvedFullPath());
    }

    public interface ISubtitles
    {
        // The number of the cue shown now (as written in the .srt file), or -1.
        int GetSubtitleIndex();

        // The text of the cue shown now, or an empty string.
        string GetSubtitleText();
    }
}
