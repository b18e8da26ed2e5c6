using Fennelia.Utilities;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// A popup asking the user to accept the EULA.
    /// </summary>
    public interface IEULAPopup
    {
        /// <summary>
        /// The result is true when the user accepts.
        /// </summary>
        Async<bool> AcceptEULA();
    }
}
