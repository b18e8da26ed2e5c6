/*
 * Binds one serialized neutral-army settings object as the single INeutralArmySettings in the
 * Zenject container, so resolving it yields that same instance; lookups by index fall back to the
 * first troop setting.
 */
using System;
using UnityEngine;
using Zenject;

// ReSharper disable once CheckNamespace
namespace Client.Settings
{
    public class NeutralArmySettingsInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private NeutralArmySettings _settings;

        public override void InstallBindings() {
            Container.Bind<INeutralArmySettings>().FromInstance(_settings).AsSingle();
        }
    }

    [Serializable]
    public class NeutralArmySettings : INeutralArmySettings
    {
        [SerializeField] private NeutralArmyTroopSetting[] _settings;

        public NeutralArmyTroopSetting GetSettings(int index) {
            NeutralArmyTroopSetting settings;
            // For example, index 3 with two entries logs a warning and returns entry 0; with an
            // empty array, that fallback itself throws.
            if (index >= 0 && index < _settings.Length)
                settings = _settings[index];
            else {
                Debug.LogWarning($"Could not find neutral army settings for index {index}. Using default value");
                settings = _settings[0];
            }

            return settings;
        }
    }
}
