/*
 * Undo and redo history for editor commands, kept in two dropout stacks of the same capacity (128
 * by default), so past that many steps the oldest history is dropped. Commands move between the
 * stacks: executing pushes to undo, undoing moves a command to redo, and redoing moves it back.
 */
using System;
using System.Linq;
using SongsOfConquest.Common;

namespace SongsOfConquest.Utils
{
    public  class EditorCommandExecutor : IEditorCommandExecutor
    {
        private DropoutStack<IEditorCommand> _undoCommands;
        private DropoutStack<IEditorCommand> _redoCommands;
        
        public Action OnCommandExecuted { get; set; }

        public EditorCommandExecutor(int capacity = 128)
        {
            _undoCommands = new DropoutStack<IEditorCommand>(capacity);
            _redoCommands = new DropoutStack<IEditorCommand>(capacity);
        }
        
        public void Execute(IEditorCommand command)
        {
            // A new command starts a new branch of history, so undone commands can no longer be
            // redone.
            _redoCommands.Clear();
            command.Execute();
            OnCommandExecuted.SafeInvoke();
            _undoCommands.Push(command);
        }

        public void Undo()
        {
            // Any() enumerates up to Count(), so it is false for an empty or cleared stack.
            if (!_undoCommands.Any())
                return;
            
            IEditorCommand command = _undoCommands.Pop();
            command.Undo();
            OnCommandExecuted.SafeInvoke();
            _redoCommands.Push(command);
        }

        public void Redo()
        {
            if (!_redoCommands.Any())
                return;
            
            IEditorCommand command = _redoCommands.Pop();
            command.Execute();
            OnCommandExecuted.SafeInvoke();
            _undoCommands.Push(command);
        }

        public void Clear()
        {
            _undoCommands.Clear();
            _redoCommands.Clear();
        }
    }
}
