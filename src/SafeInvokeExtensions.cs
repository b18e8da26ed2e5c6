using System;

/// <summary>
/// Null-safe delegate invocation, used throughout the client without a using.
/// </summary>
public static class SafeInvokeExtensions
{
    public static void SafeInvoke(this Action action)
    {
        action?.Invoke();
    }

    public static void SafeInvoke<T>(this Action<T> action, T value)
    {
        action?.Invoke(value);
    }
}
