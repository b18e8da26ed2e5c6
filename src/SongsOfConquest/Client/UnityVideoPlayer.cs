/*
 * Plays a video from StreamingAssets into a RawImage through a hidden VideoPlayer that persists
 * across scenes, with subtitles read from a sibling .srt file. Play resolves the path, parses the
 * subtitles, sets the URL and prepares the player. Preparation completing sizes the image and
 * starts playback, and the player starting reports StartedPlaying. The end of the video, an error
 * or Stop then reports StoppedPlaying once. _isActive gates every handler, so late events from a
 * stopped video are ignored. The current subtitle is found from the playback time and yields a
 * localization key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SongsOfConquest.Client
{
    public class UnityVideoPlayer : IVideoPlayer, IDisposable
    {
        private readonly VideoPlayer _videoPlayer;
        private readonly RawImage _outputImage;
        /// <summary>
        /// Set by Play and cleared by StopInternal, which also ensures StoppedPlaying is reported
        /// once per played video.
        /// </summary>
        private bool _isActive;
        private VideoEventHandler _eventHandler;

        private SubtitleEntry[] _subtitles;

        [UnityEngine.Scripting.Preserve]
        public UnityVideoPlayer(RawImage outputImage)
        {
            _outputImage = outputImage;

            var obj = new GameObject(nameof(UnityVideoPlayer));
            // Keeps the player alive through scene loads; only Dispose destroys it.
            GameObject.DontDestroyOnLoad(obj);

            // Create a video player
            _videoPlayer = obj.AddComponent<VideoPlayer>();
            // With APIOnly, frames go to VideoPlayer.texture, which HandlePrepareCompleted assigns
            // to the image.
            _videoPlayer.renderMode = VideoRenderMode.APIOnly;
            _videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;

            // Subscribe for video events
            _videoPlayer.errorReceived += HandleError;
            _videoPlayer.prepareCompleted += HandlePrepareCompleted;
            _videoPlayer.started += HandleStarted;
            _videoPlayer.loopPointReached += HandleLoopPointReached;
        }

        public void Dispose()
        {
            if (_videoPlayer != null)
            {
                UnityEngine.Object.Destroy(_videoPlayer.gameObject);
                _videoPlayer.errorReceived -= HandleError;
                _videoPlayer.prepareCompleted -= HandlePrepareCompleted;
                _videoPlayer.started -= HandleStarted;
                _videoPlayer.loopPointReached -= HandleLoopPointReached;
            }
        }

        public void Play(string streamingAssetsPath, VideoEventHandler eventHandler)
        {
            if (string.IsNullOrEmpty(streamingAssetsPath))
            {
                throw new ArgumentNullException(nameof(streamingAssetsPath));
            }

            // The previous video's handler receives StoppedPlaying before the new one is set.
            if (_isActive)
            {
                // previously playing a video
                Stop();
            }

            streamingAssetsPath = Path.Combine(Application.streamingAssetsPath, streamingAssetsPath);
            var fileName = Path.GetFileNameWithoutExtension(streamingAssetsPath);
            // Example: "Cutscenes/intro.mp4" resolves to "Cutscenes/intro.srt" in the same
            // streaming assets folder. ParseSRT runs before any state is set, so a missing or
            // malformed file throws out of Play.
            var srtPath = Path.Combine(Path.GetDirectoryName(streamingAssetsPath), fileName + ".srt");
            _subtitles = ParseSRT(srtPath);

            _isActive = true;
            _eventHandler = eventHandler;

            _videoPlayer.url = streamingAssetsPath;
            // Start downloading the video from its URL
            // It will fire prepareCompleted event when its ready
            _videoPlayer.Prepare();
        }

        public void Stop()
        {
            StopInternal(true);
        }

        /// <summary>
        /// stopPlayer is false when the video reached its end, because then there is nothing left
        /// to stop.
        /// </summary>
        private void StopInternal(bool stopPlayer)
        {
            if (!_isActive)
            {
                return;
            }
            _isActive = false;

            if (stopPlayer)
            {
                _videoPlayer.Stop();
            }

            // notify cached listener
            if (_eventHandler != null)
            {
                var capturedHandler = _eventHandler;
                // set to null before calling in case this creates a reference back to us.
                _eventHandler = null;
                capturedHandler?.Invoke(this, VideoEventType.StoppedPlaying, VideoError.None);
            }
        }

        private void HandlePrepareCompleted(VideoPlayer source)
        {
            if (!_isActive)
            {
                return;
            }
            _outputImage.texture = _videoPlayer.texture;
            var originalSize = _outputImage.rectTransform.sizeDelta;
            // Keeps the image height and derives the width; a 1920x1080 video in a 300-high image
            // gives a width of 300 * 1.778, about 533.
            var aspectRatio = (float)source.width / source.height;
            _outputImage.rectTransform.sizeDelta = new Vector2(originalSize.y * aspectRatio, originalSize.y);
            _videoPlayer.Play();
        }

        private void HandleStarted(VideoPlayer source)
        {
            if (!_isActive)
            {
                return;
            }
            _eventHandler?.Invoke(this, VideoEventType.StartedPlaying, VideoError.None);
        }

        private void HandleLoopPointReached(VideoPlayer source)
        {
            StopInternal(stopPlayer: false);
        }

        private void HandleError(VideoPlayer source, string message)
        {
            Debug.LogError($"{nameof(UnityVideoPlayer)} got error message: \"{message}\"");
            // The handler receives the same StoppedPlaying event as for a normal stop; the message
            // itself only goes to the log.
            StopInternal(stopPlayer: true);
        }

        public float AudioVolume
        {
            // Track 0 is the first audio track in Direct output mode.
            get => _videoPlayer.GetDirectAudioVolume(0);
            set => _videoPlayer.SetDirectAudioVolume(0, value);
        }

        public float PlaybackRate
        {
            get => _videoPlayer.playbackSpeed;
            set => _videoPlayer.playbackSpeed = value;
        }

        public int CurrentSubtitleIndex => GetCurrentSubtitleIndex();

        public string CurrentSubtitleTextKey
        {
            get
            {
                var index = GetCurrentSubtitleIndex();
                return index == -1 ? string.Empty : _subtitles[index].LocalizationKey;
            }
        }

        /// <summary>
        /// Returns -1 when no video is active or the player is not playing, such as while
        /// preparing. Ranges are inclusive and scanned in order, so with entries 1.0–2.5 and
        /// 2.5–4.0 a time of 2.5 gives index 0.
        /// </summary>
        private int GetCurrentSubtitleIndex()
        {
            if (!_isActive || !_videoPlayer.isPlaying)
            {
                return -1;
            }

            var time = _videoPlayer.time;
            for (var i = 0; i < _subtitles.Length; i++)
            {
                if (time >= _subtitles[i].StartTime && time <= _subtitles[i].EndTime)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads blocks of four lines: an integer ID, "start --&gt; end", a localization key, and
        /// an empty line. An entry is added on its empty line; the end of the file stands for the
        /// empty line after the last entry.
        /// </summary>
        static SubtitleEntry[] ParseSRT(string filePath)
        {
            // "00:00:33,640" becomes "00:00:33.640", which TimeSpan.Parse reads as 33.64 seconds.
            static TimeSpan ParseTimeSpan(string text) => TimeSpan.Parse(text.Replace(',', '.'));

            var lines = System.IO.File.ReadAllLines(filePath);
            // Capacity assumes four lines per entry.
            var entries = new List<SubtitleEntry>(lines.Length / 4);

            var parserState = ParserState.ParseID;
            var i = 0;
            try
            {
                int id = -1;
                var startTime = 0.0;
                var endTime = 0.0;
                string localizationKey = null;
                // Runs one extra pass at the end of the file only while a separator is expected.
                // Example: a three-line file (ID, timestamp, key) gets an empty line on the fourth
                // pass, so its entry is added. With a trailing blank line, that fourth line is the
                // separator and the loop stops. A file that ends in any other state drops its
                // partial entry.
                for (; i < lines.Length || (i == lines.Length && parserState == ParserState.ParseSeparatorLine); i++)
                {
                    var line = i < lines.Length ? lines[i] : string.Empty;
                    switch (parserState)
                    {
                        case ParserState.ParseID:
                            id = int.Parse(line);
                            break;
                        case ParserState.ParseTimestamp:
                            // Without " --> " the split yields one part, so split[1] throws and
                            // the catch below wraps it.
                            var split = line.Split(" --> ", 2);
                            startTime = ParseTimeSpan(split[0]).TotalSeconds;
                            endTime = ParseTimeSpan(split[1]).TotalSeconds;
                            break;
                        case ParserState.ParseLocalizationKey:
                            localizationKey = line;
                            break;
                        case ParserState.ParseSeparatorLine:
                            if (line.Length != 0)
                            {
                                throw new SRTParseException($"Expected empty line, was \"{line}\".");
                            }

                            entries.Add(new SubtitleEntry(id, startTime, endTime, localizationKey));
                            break;
                        default:
                            throw new InvalidEnumArgumentException("state", (int)parserState, typeof(ParserState));
                    }
                    parserState = EnumUtility<ParserState>.Next(parserState);
                }
            }
            catch (Exception e)
            {
                // i + 1 gives a one-based line in the .srt file. Every failure is wrapped,
                // including the separator SRTParseException, which becomes the inner exception.
                throw new SRTParseException(parserState, filePath, i + 1, e);
            }

            return entries.ToArray();
        }

        readonly struct SubtitleEntry
        {
            public readonly int ID;
            /// <summary>
            /// Seconds, taken from TimeSpan.TotalSeconds so they compare directly with
            /// VideoPlayer.time.
            /// </summary>
            public readonly double StartTime;
            public readonly double EndTime;
            public readonly string LocalizationKey;

            public SubtitleEntry(int id, double startTime, double endTime, string localizationKey)
            {
                ID = id;
                StartTime = startTime;
                EndTime = endTime;
                LocalizationKey = localizationKey;
            }
        }

        enum ParserState
        {
            ParseID,
            ParseTimestamp,
            ParseLocalizationKey,
            ParseSeparatorLine,
        }

        class SRTParseException : Exception
        {
            public SRTParseException(string message) : base(message)
            {
            }

            public SRTParseException(ParserState state, string fileName, int lineNo, Exception innerException)
                : base($"Exception thrown while parsing {fileName} on line {lineNo}. Expected: {ExpectedFromState(state)}", innerException)
            {
            }

            /// <summary>
            /// Gives the hint shown in the wrapped message for the state in which parsing failed.
            /// </summary>
            static string ExpectedFromState(ParserState state) => state switch
            {
                ParserState.ParseID => "An integer ID (example: \"1\").",
                ParserState.ParseTimestamp => "A timestamp (example: \"00:00:33,640 --> 00:00:37,520\").",
                ParserState.ParseLocalizationKey => "A localization key (example: \"Cutscenes/SongOfStoutheart/Song2/1\").",
                ParserState.ParseSeparatorLine => "An empty line.",
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };
        }
    }
}
