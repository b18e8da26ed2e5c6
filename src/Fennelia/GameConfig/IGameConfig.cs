namespace Fennelia.GameConfig
{
    /// <summary>
    /// Read-only game configuration, addressed by dotted keys such as "platformSettings.steam.crossplay".
    /// </summary>
    public interface IGameConfig
    {
        T GetValue<T>(string key, T defaultValue);
    }
}
