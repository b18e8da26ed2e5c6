// Stand-in for Wwise's result codes, callback types, event actions, callback infos and callback manager delegates.
using System;

public enum AKRESULT
{
    AK_NotImplemented = 0,
    AK_Success = 1,
    AK_Fail = 2
}

[Flags]
public enum AkCallbackType
{
    AK_EndOfEvent = 0x0001
}

public enum AkActionOnEventType
{
    AkActionOnEventType_Stop = 0,
    AkActionOnEventType_Pause = 1,
    AkActionOnEventType_Resume = 2
}

public class AkCallbackInfo
{
}

public class AkEventCallbackInfo : AkCallbackInfo
{
    public uint playingID;
    public uint eventID;
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info);

    public delegate void BankCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, object in_Cookie);

    // When set, each callback delivered is logged.
    public static bool IsLoggingEnabled { get; set; }
}

// Stand-in for the Wwise initialization settings asset: the focus-loss switches.
public class AkWwiseInitializationSettings
{
    public static AkWwiseInitializationSettings Instance { get; } = new AkWwiseInitializationSettings();

    public bool SuspendAudioDuringFocusLoss = true;
    public bool RenderDuringFocusLoss;
}
