/*
 * Builds the platform settings a launch needs from serialized Unity asset references.
 * GetPlatformSettings creates a PlatformSettingsWrapper once and caches it. Building it creates
 * Epic, Steam and GOG wrappers, each of which decrypts a three-asset list and parses the JSON into
 * read-only properties. The Epic set is chosen from dev, stage and release lists by artifact id.
 * GetNativeSettings then returns the wrapper that matches a requested interface type.
 */
using System.Collections.Generic;
using Bitwave.Platform;
using Bitwave.Platform.Discord;
using Bitwave.Platform.EOS;
using Bitwave.Platform.ModIO;
using Fennelia.SocialPlatforms.EGS;
using Fennelia.SocialPlatforms.GOG;
using Fennelia.SocialPlatforms.Steam;
using Fennelia.Utilities;
using UnityEngine;

namespace SongsOfConquest.SocialPlatforms
{
[CreateAssetMenu(fileName = nameof(PlatformManifest), menuName = "Commanders/Platform/Platform Manifest")]
public class PlatformManifest : ScriptableObject
{
public record PlatformSettingsWrapper(
bool ThrowOnNonNativeUserInCalls,
IEpicPlatformSettings EpicPlatformSettings,
ISteamPlatformSettings SteamPlatformSettings,
IGOGPlatformSettings GOGPlatformSettings,
PlatformSettings PlatformSettings) : IPlatformSettings
{
/// <summary>
/// Checks whether T is assignable from each native interface in Epic, Steam, GOG order, casting
/// through object because T is generic. For example, asking for ISteamPlatformSettings fails the
/// Epic check and returns SteamPlatformSettings. Any other type is passed on to
/// PlatformSettings.GetNativeSettings.
/// </summary>
public T GetNativeSettings<T>() where T : class, INativePlatformSettings
{
    if (typeof(IEpicPlatformSettings).IsAssignableFrom(typeof(T)))
        return (T)(object)EpicPlatformSettings;

    if (typeof(ISteamPlatformSettings).IsAssignableFrom(typeof(T)))
        return (T)(object)SteamPlatformSettings;

    if (typeof(IGOGPlatformSettings).IsAssignableFrom(typeof(T)))
        return (T)(object)GOGPlatformSettings;

    return PlatformSettings.GetNativeSettings<T>();
}
};

public record EpicPlatformSettingsWrapper : IEpicPlatformSettings
{
public EpicPlatformSettingsWrapper(SerializedEpicSettings optionsData)
{
    ProductName = optionsData.ProductName;
    ProductId = optionsData.ProductId;
    SandboxId = optionsData.SandboxId;
    DeploymentId = optionsData.DeploymentId;
    ClientId = optionsData.ClientId;
    ClientSecret = optionsData.ClientSecret;
    // The serialized number is cast directly, so it must line up with the EpicLogLevel values.
    LogLevel = (EpicLogLevel)optionsData.LogLevel;
}

public string ProductName { get; }
public string ProductId { get; }
public string SandboxId { get; }
public string DeploymentId { get; }
public string ClientId { get; }
public string ClientSecret { get; }
public EpicLogLevel LogLevel { get; }
}

[SerializeField]
PlatformSettings _platformSettings;

[SerializeField]
List<TextAsset> _gogSettings;

[SerializeField]
List<TextAsset> _custardSettings;

[SerializeField]
List<TextAsset> _custardStageSettings;

[SerializeField]
List<TextAsset> _custardDevSettings;

[SerializeField]
List<TextAsset> _steamSettings;

public FileSystemSettings FileSystemSettings;
public ActivityManifest ActivityManifest;
public AchievementManifest AchievementManifest;
public DLCManifest DLCManifest;

public DiscordSettings DiscordSettings;

public ModIOSettings ModIOSettings;
public GameObject ModIOBrowserPrefab;

/// <summary>
/// Null until the first GetPlatformSettings call.
/// </summary>
PlatformSettingsWrapper _platformSettingsWrapper;
/// <summary>
/// The first call builds the wrapper and every later call returns the cached one. The first
/// artifact id therefore fixes the Epic settings, and later ids are ignored.
/// </summary>
public PlatformSettingsWrapper GetPlatformSettings(string custardArtifactId)
{
    return _platformSettingsWrapper ??= new PlatformSettingsWrapper(
        false,
        new EpicPlatformSettingsWrapper(GetCustardSettings(custardArtifactId)),
        new SteamPlatformSettingsWrapper(_steamSettings),
        new GOGPlatformSettingsWrapper(_gogSettings),
        _platformSettings
    );
}

SerializedEpicSettings GetCustardSettings(string artifactId)
{
    // The dev list is always decrypted first. Its data is returned when the artifact id matches,
    // and also in the editor whether it matches or not.
    if (GetEpicSettingsData(_custardDevSettings, out var devOptionsData) || Application.isEditor)
    {
        PlatformLogger.LogInfo($"Selecting Epic Dev settings");
        return devOptionsData;
    }
    // Stage is reached only outside the editor after dev did not match.
    if (GetEpicSettingsData(_custardStageSettings, out var stageOptionsData)) 
    {
        PlatformLogger.LogInfo($"Selecting Epic Stage settings");
        return stageOptionsData;
    }
    // fall back to Prod
    GetEpicSettingsData(_custardSettings, out var optionsData);
    // Release data is returned even if its artifact id differs from the requested one.
    PlatformLogger.LogInfo($"Selecting Epic Release settings");
    return optionsData;

    // Each list must hold at least three assets, or indexing throws. The out value is filled even
    // on a mismatch, which the editor and release paths rely on.
    bool GetEpicSettingsData(List<TextAsset> textAssets, out SerializedEpicSettings optionsData)
    {
        // 0=key, 1=iv, 2=encryptedPayload 
        optionsData = JsonUtility.FromJson<SerializedEpicSettings>(
            CryptoUtilities.DecryptFromBytes(textAssets[0].bytes, textAssets[1].bytes, textAssets[2].bytes));
        return optionsData.ArtifactId == artifactId;
    }
}

record SteamPlatformSettingsWrapper : ISteamPlatformSettings
{
/// <summary>
/// Only the app id is kept from the decrypted JSON.
/// </summary>
public SteamPlatformSettingsWrapper(IReadOnlyList<TextAsset> textAssets)
{
    // 0=key, 1=iv, 2=encryptedPayload 
    var optionsData = JsonUtility.FromJson<SerializedSteamSettings>(
        CryptoUtilities.DecryptFromBytes(textAssets[0].bytes, textAssets[1].bytes, textAssets[2].bytes));
    AppID = optionsData.AppId;
}
        
public uint AppID { get; }
}

record GOGPlatformSettingsWrapper : IGOGPlatformSettings
{
/// <summary>
/// Decrypts the same way as the Steam wrapper, keeping the client id and secret.
/// </summary>
public GOGPlatformSettingsWrapper(IReadOnlyList<TextAsset> textAssets)
{
    // 0=key, 1=iv, 2=encryptedPayload 
    var optionsData = JsonUtility.FromJson<SerializedGogSettings>(
        CryptoUtilities.DecryptFromBytes(textAssets[0].bytes, textAssets[1].bytes, textAssets[2].bytes));
    ClientID = optionsData.ClientId;
    ClientSecret = optionsData.ClientSecret;
}
        
public string ClientID { get; }
public string ClientSecret { get; }
}
}
}
