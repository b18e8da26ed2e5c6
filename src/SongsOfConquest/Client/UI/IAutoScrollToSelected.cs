/*
 * A one-method contract; callers decide when Refresh runs, as nothing here triggers it.
 */
namespace SongsOfConquest.Client.UI
{
    public interface IAutoScrollToSelected
    {
        void Refresh();
    }
}
