using System.Globalization;
using Fennelia.Utilities;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    /// <summary>
    /// The leading zeros in 01 and 02 are just decimal 1 and 2, not octal.
    /// </summary>
    public enum LanguageType
    {
        // Builtin translations
        Normal          = 0,
        // Builtin translations created by a developer/community member, and not corrected by the developers
        DevTranslated   = 01,
        // Fan translations that are added without any review by a developer
        FanTranslated   = 02
    }
    
    /// <summary>
    /// Id and IsObsolete come from IManifestableObject, so a language can be marked obsolete
    /// instead of removed.
    /// </summary>
    public interface ILanguageDefinition : IManifestableObject
    {
        LanguageType Type { get; }
        ContentProfileType ContentProfile { get; }

        SystemLanguage Language { get; }
        /// <summary>
        /// Language name as used by the I2 localization data. It can differ from NativeName.
        /// </summary>
        string I2LanguageName { get; }
        string LanguageCode { get; }

        string NativeName();
        DateTimeFormatInfo DateFormat { get; }

        CultureInfo GetCultureInfo();
    }
}
