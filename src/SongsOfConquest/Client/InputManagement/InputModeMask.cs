/*
 * Flag mask of input modes; Any is 3, and Touch has no bit.
 */
using System;

namespace SongsOfConquest.Client.InputManagement
{
    [Flags]
    public enum InputModeMask
    {
        KeyboardMouse = 1,
        Gamepad = 2,
        None = 0,
        Any = 3
    }
}
