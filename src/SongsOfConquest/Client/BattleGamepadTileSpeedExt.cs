/*
 * Maps each gamepad tile-speed setting to a hold-to-repeat pair: the delay before repeating starts
 * and the interval between repeats, with Slow waiting longest and Fast repeating quickest.
 */
using System;

namespace SongsOfConquest.Client
{
    public static class BattleGamepadTileSpeedExt
    {
        public static (float initialDelay, float repeatInterval) AsRepeatSettings(this BattleGamepadTileSpeed speed)
        {
            switch (speed)
            {
                case BattleGamepadTileSpeed.Slow:
                    return (0.4f, 0.18f);
                case BattleGamepadTileSpeed.Normal:
                    return (0.3f, 0.15f);
                case BattleGamepadTileSpeed.Fast:
                    return (0.2f, 0.10f);
                default:
                    // Enum values without a case throw rather than falling back.
                    throw new ArgumentOutOfRangeException(nameof(speed), speed, "Unhandled Enum value.");
            }
        }
    }
}
