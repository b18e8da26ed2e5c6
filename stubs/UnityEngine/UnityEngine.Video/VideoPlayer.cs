// Stand-in for UnityEngine.Video.VideoPlayer: prepares a file (size and length read from its MP4 header), then plays it by advancing time with the frames and raises its events (nothing is decoded or drawn).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }

    public sealed class VideoPlayer : Behaviour, IMediaClocked
    {
        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private readonly Dictionary<ushort, float> m_TrackVolumes = new Dictionary<ushort, float>();
        private bool m_Preparing;
        private bool m_StartPending;

        public VideoPlayer()
        {
            MediaClock.Add(this);
        }

        public event ErrorEventHandler errorReceived;
        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        /// <summary>
        /// Both modes are only stored; no frame is drawn and no audio is routed, whatever they are
        /// set to.
        /// </summary>
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        private string m_Url = string.Empty;

        // A new url drops the prepared video, so the next Prepare opens the new file.
        public string url
        {
            get => m_Url;
            set
            {
                if (value != m_Url)
                {
                    Stop();
                }
                m_Url = value;
            }
        }
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Read-only here; Unity's VideoPlayer also lets time be set to seek.
        /// </summary>
        public double time { get; private set; }
        public double length { get; private set; }
        public uint width { get; private set; }
        public uint height { get; private set; }

        // A blank frame of the video's size once prepared.
        public Texture texture { get; private set; }

        public float GetDirectAudioVolume(ushort trackIndex) => m_TrackVolumes.TryGetValue(trackIndex, out float v) ? v : 1f;

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => m_TrackVolumes[trackIndex] = Mathf.Clamp01(volume);

        // Completes on the next frame with prepareCompleted, or errorReceived when the file cannot be read.
        public void Prepare()
        {
            if (!isPrepared)
            {
                m_Preparing = true;
            }
        }

        public void Play()
        {
            Prepare();
            m_StartPending = !isPlaying;
        }

        public void Stop()
        {
            isPlaying = isPrepared = m_Preparing = m_StartPending = false;
            time = 0;
            texture = null;
        }

        void IMediaClocked.Tick()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                if (!Open())
                {
                    m_StartPending = false;
                    errorReceived?.Invoke(this, $"VideoPlayer cannot play url: {url}");
                    return;
                }
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (m_StartPending && isPrepared)
            {
                m_StartPending = false;
                isPlaying = true;
                started?.Invoke(this);
                return;
            }
            if (!isPlaying)
            {
                return;
            }
            // Playback follows real time, untouched by Time.timeScale.
            time += Time.unscaledDeltaTime * playbackSpeed;
            if (time < length)
            {
                return;
            }
            if (isLooping)
            {
                time %= length;
            }
            else
            {
                time = length;
                isPlaying = false;
            }
            loopPointReached?.Invoke(this);
        }

        private bool Open()
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            try
            {
                using FileStream stream = File.OpenRead(path);
                uint w = 0;
                uint h = 0;
                double seconds = 0;
                ReadBoxes(stream, stream.Length, ref w, ref h, ref seconds);
                // A file without the MP4 boxes read below, such as a WebM file that Unity can
                // play, counts as unreadable here and ends in errorReceived.
                if (w == 0 || h == 0 || seconds <= 0)
                {
                    return false;
                }
                (width, height, length, time) = (w, h, seconds, 0);
                texture = new Texture2D((int)w, (int)h);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        // MP4/MOV boxes: moov/trak hold mvhd (timescale, duration) and tkhd (width, height as 16.16 in its last 8 bytes).
        private static void ReadBoxes(Stream s, long end, ref uint width, ref uint height, ref double seconds)
        {
            while (s.Position + 8 <= end)
            {
                long start = s.Position;
                long size = ReadUInt32(s);
                string type = Encoding.ASCII.GetString(Read(s, 4));
                if (size == 1)
                {
                    size = (long)BinaryPrimitives.ReadUInt64BigEndian(Read(s, 8));
                }
                else if (size == 0)
                {
                    size = end - start;
                }
                if (size < 8 || start + size > end)
                {
                    return;
                }
                long boxEnd = start + size;
                if (type == "moov" || type == "trak")
                {
                    ReadBoxes(s, boxEnd, ref width, ref height, ref seconds);
                }
                else if (type == "mvhd")
                {
                    int version = s.ReadByte();
                    s.Position += version == 1 ? 19 : 11;
                    uint scale = ReadUInt32(s);
                    double duration = version == 1 ? BinaryPrimitives.ReadUInt64BigEndian(Read(s, 8)) : ReadUInt32(s);
                    seconds = scale > 0 ? duration / scale : 0;
                }
                else if (type == "tkhd" && width == 0 && size >= 16)
                {
                    s.Position = boxEnd - 8;
                    width = ReadUInt32(s) >> 16;
                    height = ReadUInt32(s) >> 16;
                }
                s.Position = boxEnd;
            }
        }

        private static uint ReadUInt32(Stream s) => BinaryPrimitives.ReadUInt32BigEndian(Read(s, 4));

        private static byte[] Read(Stream s, int count)
        {
            var buffer = new byte[count];
            if (s.Read(buffer, 0, count) != count)
            {
                throw new EndOfStreamException();
            }
            return buffer;
        }
    }
}
