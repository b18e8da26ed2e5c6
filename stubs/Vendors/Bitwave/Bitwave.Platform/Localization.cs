// Stand-in for Bitwave.Platform's localization: the language bridge that platform services ask for text, and the platform/Unity language mapping.
using System;
using UnityEngine;

namespace Bitwave.Platform
{
    public interface ILocalizationManager
    {
        bool Initialized { get; }

        event Action<PlatformLanguage> OnLanguageChanged;

        PlatformLanguage CurrentLanguage { get; }

        string Localize(string key);
    }

    public enum PlatformLanguage
    {
        Unknown,
        English,
        French,
        German,
        Italian,
        Spanish,
        Portuguese,
        Russian,
        Polish,
        Czech,
        Hungarian,
        Turkish,
        Dutch,
        Danish,
        Swedish,
        Norwegian,
        Finnish,
        Ukrainian,
        Japanese,
        Korean,
        ChineseSimplified,
        ChineseTraditional,
        Thai,
        Arabic
    }

    public static class PlatformLanguageUtility
    {
        public static PlatformLanguage FromUnityLanguage(SystemLanguage language)
        {
            if (language == SystemLanguage.Chinese)
            {
                return PlatformLanguage.ChineseSimplified;
            }
            return Enum.TryParse(language.ToString(), out PlatformLanguage result) ? result : PlatformLanguage.Unknown;
        }

        public static SystemLanguage ToUnityLanguage(PlatformLanguage language)
        {
            return Enum.TryParse(language.ToString(), out SystemLanguage result) ? result : SystemLanguage.Unknown;
        }
    }
}
