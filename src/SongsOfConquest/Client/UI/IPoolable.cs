/*
 * A single settable Active flag, which IUIPool demands of every item through its type constraint.
 */
#region

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IPoolable
    {
        bool Active { get; set; }
    }
}
