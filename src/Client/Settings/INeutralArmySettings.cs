/*
 * Per-troop display settings for a neutral army, with offset, tint and flip, fetched by integer
 * index.
 */
using System;
using UnityEngine;

namespace Client.Settings
{
    [Serializable]
    public struct NeutralArmyTroopSetting
    {
        public Vector2 Offset;
        public Color Tint;
        public bool Flip;
    }

    public interface INeutralArmySettings
    {
        NeutralArmyTroopSetting GetSettings(int index);
    }
}
