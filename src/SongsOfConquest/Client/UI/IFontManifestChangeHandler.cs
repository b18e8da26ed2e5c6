/*
 * Callback contract for objects that react when a different IFontManifest takes over; the new
 * manifest is passed in.
 */
namespace SongsOfConquest.Client.UI
{
    public interface IFontManifestChangeHandler
    {
        void OnFontManifestChanged(IFontManifest newManifest);
    }
}
