/*
 * An editor action that Execute applies and Undo reverses.
 */
namespace SongsOfConquest.Utils
{
    public interface IEditorCommand
    {
        void Execute();
        void Undo();
    }
}
