/*
 * Addon flags that can combine, so owning both gives 3.
 */
using System;

namespace SongsOfConquest.Addons
{
    [Flags]
    public enum Addon
    {
        EarlyBackerPack = 1,
        FollowsGameOnStore = 2
    }
}
