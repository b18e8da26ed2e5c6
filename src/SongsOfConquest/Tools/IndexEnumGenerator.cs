namespace SongsOfConquest.Tools
{
    /// <summary>
    /// The editor tool that writes a manifest's enum (see AbstractManifestUtilities). Manifests may
    /// add custom values to it; outside the editor nothing is generated.
    /// </summary>
    public class IndexEnumGenerator
    {
    }
}
