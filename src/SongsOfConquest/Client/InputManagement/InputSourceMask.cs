/*
 * Flag mask of sources; Any is 30, combining bits 2, 4, 8 and 16.
 */
using System;

namespace SongsOfConquest.Client.InputManagement
{
    [Flags]
    public enum InputSourceMask
    {
        Keyboard = 2,
        Mouse = 4,
        Gamepad = 8,
        Touchscreen = 16,
        Any = 30
    }
}
