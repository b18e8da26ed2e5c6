/*
 * Lets callers set a grid's column or row count at run time.
 */
namespace SongsOfConquest.Client.UI
{
    public interface IUIGridLayout
    {
        void SetColumnCount(int count);
        void SetRowCount(int count);
    }
}
