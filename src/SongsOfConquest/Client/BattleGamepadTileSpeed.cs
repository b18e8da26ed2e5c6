/*
 * Gamepad tile-movement speed in battle, from slow to fast.
 */
namespace SongsOfConquest.Client
{
    public enum BattleGamepadTileSpeed
    {
        Slow,
        Normal,
        Fast
    }
}
