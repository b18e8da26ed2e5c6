// Stand-in for AVPro Video's MediaPlayer: opens a file, "plays" it by advancing its clock as frames run, reads .srt subtitles and raises its events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    // Nothing is decoded: a media file that exists plays for SimulatedDuration seconds of unscaled time times PlaybackRate.
    public class MediaPlayer : MonoBehaviour, ISubtitles
    {
        public double SimulatedDuration = 10.0;

        private readonly MediaPlayerEvent _events = new MediaPlayerEvent();
        private readonly List<(double start, double end, int index, string text)> _cues = new List<(double, double, int, string)>();
        private MediaPath _media;
        private bool _opening;
        private bool _autoPlay;
        private bool _ready;
        private bool _playing;
        private bool _finished;
        private double _time;
        private int _cueIndex = -1;
        private float _volume = 1f;

        public MediaPlayerEvent Events => _events;
        public ISubtitles Subtitles => this;
        public bool SideloadSubtitles { get; set; }
        public float PlaybackRate { get; set; } = 1f;

        public float AudioVolume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        // The file is looked for at the next frame: then ReadyToPlay (and Started when autoPlay), or Error with LoadFailed.
        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            Close();
            _media = path;
            _opening = true;
            _autoPlay = autoPlay;
            return path != null && !string.IsNullOrEmpty(path.Path);
        }

        private void Close()
        {
            if (_media != null)
            {
                Raise(MediaPlayerEvent.EventType.Closing);
            }
            _media = null;
            _opening = _ready = _playing = _finished = false;
            _time = 0;
            _cues.Clear();
            _cueIndex = -1;
        }

        // Reads an .srt file: blocks of a number, "hh:mm:ss,fff --> hh:mm:ss,fff" and text lines.
        public bool EnableSubtitles(MediaPath path)
        {
            SideloadSubtitles = true;
            _cues.Clear();
            _cueIndex = -1;
            if (path == null || !path.Exists())
            {
                return false;
            }
            string[] blocks = File.ReadAllText(path.GetResolvedFullPath()).Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string block in blocks)
            {
                string[] lines = block.Trim('\n').Split('\n');
                string[] times = lines.Length >= 2 ? lines[1].Split(new[] { "-->" }, StringSplitOptions.None) : null;
                if (times != null && times.Length == 2 && int.TryParse(lines[0].Trim(), out int index)
                    && TryParseTime(times[0], out double start) && TryParseTime(times[1], out double end))
                {
                    _cues.Add((start, end, index, string.Join("\n", lines, 2, lines.Length - 2)));
                }
            }
            return true;
        }

        /// <summary>
        /// This Play is private, unlike AVPro's public MediaPlayer.Play. Only Update calls it,
        /// right after a successful open with autoPlay set. So after Stop or FinishedPlaying,
        /// nothing but a new OpenMedia plays the media again.
        /// </summary>
        private void Play()
        {
            if (_ready && !_playing)
            {
                if (_finished)
                {
                    _time = 0;
                    _finished = false;
                }
                _playing = true;
                Raise(MediaPlayerEvent.EventType.Started);
            }
            _autoPlay |= _opening;
        }

        // Pauses, as AVPro's Stop does.
        public void Stop() => _playing = false;

        public int GetSubtitleIndex() => SideloadSubtitles && _cueIndex >= 0 ? _cues[_cueIndex].index : -1;

        public string GetSubtitleText() => SideloadSubtitles && _cueIndex >= 0 ? _cues[_cueIndex].text : string.Empty;

        private void Update()
        {
            if (_opening)
            {
                _opening = false;
                if (_media == null || !_media.Exists())
                {
                    Raise(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }
                _ready = true;
                Raise(MediaPlayerEvent.EventType.MetaDataReady);
                Raise(MediaPlayerEvent.EventType.ReadyToPlay);
                if (_autoPlay)
                {
                    Play();
                    Raise(MediaPlayerEvent.EventType.FirstFrameReady);
                }
                return;
            }
            if (!_playing)
            {
                return;
            }
            _time += Time.unscaledDeltaTime * PlaybackRate;
            int cue = _cues.FindIndex(c => _time >= c.start && _time < c.end);
            if (cue != _cueIndex)
            {
                _cueIndex = cue;
                Raise(MediaPlayerEvent.EventType.SubtitleChange);
            }
            if (_time >= SimulatedDuration)
            {
                _time = SimulatedDuration;
                _playing = false;
                _finished = true;
                Raise(MediaPlayerEvent.EventType.FinishedPlaying);
            }
        }

        private void Raise(MediaPlayerEvent.EventType type, ErrorCode error = ErrorCode.None) => _events.Invoke(this, type, error);

        private static bool TryParseTime(string text, out double seconds)
        {
            bool ok = TimeSpan.TryParseExact(text.Trim().Replace(',', '.'), @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture, out TimeSpan span);
            seconds = span.TotalSeconds;
            return ok;
        }
    }
}
