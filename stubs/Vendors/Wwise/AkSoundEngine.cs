// Stand-in for Wwise's AkSoundEngine: keeps RTPCs, switches, states, registered objects and banks; plays events silently.
using System;
using System.Collections.Generic;
using UnityEngine;

// An event has no sound data here, so it ends on the first frame after the one it was posted in (a paused one once resumed);
// a stopped one ends at the next frame. Its end-of-event callback is called then, from a hidden component's LateUpdate.
public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;

    private sealed class PlayingEvent
    {
        public uint Id;
        public string Name;
        public GameObject Target;
        public uint Flags;
        public AkCallbackManager.EventCallback Callback;
        public object Cookie;
        public int PostedFrame;
        public bool Paused;
        public bool Stopped;
    }

    private static uint s_NextPlayingId = 1;
    private static readonly List<PlayingEvent> s_Playing = new List<PlayingEvent>();
    private static readonly HashSet<GameObject> s_Registered = new HashSet<GameObject>();
    private static readonly Dictionary<(string, GameObject), float> s_Rtpcs = new Dictionary<(string, GameObject), float>();
    private static readonly Dictionary<(string, GameObject), string> s_Switches = new Dictionary<(string, GameObject), string>();
    private static readonly Dictionary<string, string> s_States = new Dictionary<string, string>();
    private static readonly Dictionary<string, int> s_Banks = new Dictionary<string, int>();
    private static readonly List<Action> s_Pending = new List<Action>();
    private static Runner s_Runner;

    // The engine terminates when the program quits (as the integration's AkInitializer does): a next start begins empty.
    static AkSoundEngine()
    {
        Application.quitting += () =>
        {
            s_Playing.Clear(); s_Registered.Clear(); s_Rtpcs.Clear(); s_Switches.Clear();
            s_States.Clear(); s_Banks.Clear(); s_Pending.Clear();
            AkCallbackManager.IsLoggingEnabled = false;
        };
    }

    public static AKRESULT RegisterGameObj(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return AKRESULT.AK_Fail;
        }
        s_Registered.Add(gameObject);
        return AKRESULT.AK_Success;
    }

    internal static void UnregisterGameObj(GameObject gameObject)
    {
        s_Registered.Remove(gameObject);
        foreach (var key in new List<(string, GameObject)>(s_Rtpcs.Keys))
        {
            if (key.Item2 == gameObject) s_Rtpcs.Remove(key);
        }
        foreach (var key in new List<(string, GameObject)>(s_Switches.Keys))
        {
            if (key.Item2 == gameObject) s_Switches.Remove(key);
        }
    }

    public static AKRESULT SetRTPCValue(string name, float value) => SetRTPCValue(name, value, null);

    // A null object sets the global value.
    public static AKRESULT SetRTPCValue(string name, float value, GameObject gameObject)
    {
        if (string.IsNullOrEmpty(name) || (gameObject != null && !s_Registered.Contains(gameObject)))
        {
            return AKRESULT.AK_Fail;
        }
        s_Rtpcs[(name, gameObject)] = value;
        return AKRESULT.AK_Success;
    }

    // type: 1 global, 2 the object's value (the global one when the object has none); on return, where the value came from (4 if never set, value 0).
    public static AKRESULT GetRTPCValue(string name, GameObject gameObject, uint playingId, out float value, ref int type)
    {
        if (type == 2 && gameObject != null && s_Rtpcs.TryGetValue((name, gameObject), out value))
        {
            return AKRESULT.AK_Success;
        }
        if (s_Rtpcs.TryGetValue((name, null), out value))
        {
            type = 1;
            return AKRESULT.AK_Success;
        }
        type = 4;
        return AKRESULT.AK_Fail;
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        if (gameObject == null || !s_Registered.Contains(gameObject))
        {
            return AKRESULT.AK_Fail;
        }
        s_Switches[(switchGroup, gameObject)] = switchState;
        return AKRESULT.AK_Success;
    }

    // The object's current switch in the group as its id (0 and AK_Fail if never set).
    public static AKRESULT GetSwitch(string switchGroup, GameObject gameObject, out uint switchState)
    {
        bool set = s_Switches.TryGetValue((switchGroup, gameObject), out string name);
        switchState = set ? GetIDFromString(name) : 0;
        return set ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    public static AKRESULT SetState(string stateGroup, string state)
    {
        s_States[stateGroup] = state;
        return AKRESULT.AK_Success;
    }

    // The group's current state as its id (0 and AK_Fail if never set).
    public static AKRESULT GetState(string stateGroup, out uint state)
    {
        state = s_States.TryGetValue(stateGroup, out string name) ? GetIDFromString(name) : 0;
        return s_States.ContainsKey(stateGroup) ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    // Fails (AK_INVALID_PLAYING_ID) for an empty name or an object that is not registered; a null object is the global one.
    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        if (string.IsNullOrEmpty(eventName) || (gameObject != null && !s_Registered.Contains(gameObject)))
        {
            return AK_INVALID_PLAYING_ID;
        }
        EnsureRunner();
        var playing = new PlayingEvent
        {
            Id = s_NextPlayingId++, Name = eventName, Target = gameObject, Flags = flags,
            Callback = callback, Cookie = cookie, PostedFrame = Time.frameCount
        };
        s_Playing.Add(playing);
        return playing.Id;
    }

    // Pauses, resumes or stops every playing instance of the event on the object (on any object when null).
    public static AKRESULT ExecuteActionOnEvent(string eventName, AkActionOnEventType action, GameObject gameObject)
    {
        bool found = false;
        foreach (PlayingEvent p in s_Playing)
        {
            if (p.Name == eventName && (gameObject == null || p.Target == gameObject))
            {
                found = true;
                p.Paused = action == AkActionOnEventType.AkActionOnEventType_Pause;
                p.Stopped |= action == AkActionOnEventType.AkActionOnEventType_Stop;
            }
        }
        return found ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    public static void CancelEventCallback(uint playingId)
    {
        foreach (PlayingEvent p in s_Playing)
        {
            if (p.Id == playingId) p.Callback = null;
        }
    }

    public static void StopPlayingID(uint playingId)
    {
        foreach (PlayingEvent p in s_Playing)
        {
            if (p.Id == playingId) p.Stopped = true;
        }
    }

    public static void StopAll()
    {
        s_Playing.ForEach(p => p.Stopped = true);
    }

    // Counts loads of each bank name; an empty name fails.
    internal static AKRESULT LoadBank(string name, out uint bankId)
    {
        bankId = GetIDFromString(name);
        if (string.IsNullOrEmpty(name))
        {
            return AKRESULT.AK_Fail;
        }
        s_Banks[name] = s_Banks.TryGetValue(name, out int count) ? count + 1 : 1;
        return AKRESULT.AK_Success;
    }

    internal static AKRESULT UnloadBank(string name)
    {
        if (name == null || !s_Banks.TryGetValue(name, out int count))
        {
            return AKRESULT.AK_Fail;
        }
        if (count > 1) s_Banks[name] = count - 1; else s_Banks.Remove(name);
        return AKRESULT.AK_Success;
    }

    // Runs the action at the next frame's end, as the engine's callbacks arrive.
    internal static void Defer(Action action)
    {
        EnsureRunner();
        s_Pending.Add(action);
    }

    // Wwise's short ids: the 32-bit FNV-1 hash of the lower-case name.
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (char c in (name ?? string.Empty).ToLowerInvariant())
        {
            hash = unchecked((hash * 16777619) ^ (byte)c);
        }
        return hash;
    }

    private static void EnsureRunner()
    {
        if (s_Runner == null)
        {
            var go = new GameObject("[WwiseGlobal]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<Runner>();
        }
    }

    private static void Process()
    {
        foreach (PlayingEvent p in s_Playing.ToArray())
        {
            bool targetGone = p.Target is not null && p.Target == null;
            if (!(p.Stopped || targetGone || (!p.Paused && Time.frameCount > p.PostedFrame)))
            {
                continue;
            }
            s_Playing.Remove(p);
            if (p.Callback != null && (p.Flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
            {
                if (AkCallbackManager.IsLoggingEnabled)
                {
                    Debug.Log($"AkCallbackManager: AK_EndOfEvent for {p.Name} (playing id {p.Id})");
                }
                p.Callback(p.Cookie, AkCallbackType.AK_EndOfEvent, new AkEventCallbackInfo { playingID = p.Id, eventID = GetIDFromString(p.Name) });
            }
        }
        Action[] pending = s_Pending.ToArray();
        s_Pending.Clear();
        Array.ForEach(pending, a => a());
    }

    private sealed class Runner : MonoBehaviour
    {
        private void LateUpdate() => Process();
    }
}
