/*
 * Runs editor commands, undoes and redoes them, can be cleared, and exposes an execution callback.
 */
using System;

namespace SongsOfConquest.Utils
{
    public interface IEditorCommandExecutor
    {
        Action OnCommandExecuted { get; set; }

        void Execute(IEditorCommand command);
        void Undo();
        void Redo();

        void Clear();
    }
}
