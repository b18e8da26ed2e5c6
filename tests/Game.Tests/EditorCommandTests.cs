/*
 * Checks an undo/redo executor and a fixed-capacity stack. The command used appends a string to a
 * shared list and undoes by removing the last entry, so the list shows exactly which commands are
 * in effect. Each test runs a sequence of Execute, Undo and Redo calls, then compares the list, a
 * notification count and the stack's newest-first order.
 */
using System.Collections.Generic;
using System.Linq;
using SongsOfConquest.Common;
using SongsOfConquest.Utils;
using Xunit;

namespace Game.Tests
{
    public class EditorCommandTests
    {
        private class AppendCommand : IEditorCommand
        {
            private readonly List<string> _log;
            private readonly string _value;

            public AppendCommand(List<string> log, string value)
            {
                _log = log;
                _value = value;
            }

            public void Execute() => _log.Add(_value);

            /// <summary>
            /// Removing the last entry is right only because undos run in reverse order of
            /// execution; an undo that reached an older command first would remove the wrong value.
            /// </summary>
            public void Undo() => _log.RemoveAt(_log.Count - 1);
        }

        [Fact]
        public void UndoAndRedo_WalkTheHistory()
        {
            var log = new List<string>();
            var executor = new EditorCommandExecutor();
            var notified = 0;
            executor.OnCommandExecuted = () => notified++;
            executor.Execute(new AppendCommand(log, "a"));
            executor.Execute(new AppendCommand(log, "b"));
            executor.Execute(new AppendCommand(log, "c"));
            executor.Undo();
            executor.Undo();
            Assert.Equal(new[] { "a" }, log);
            executor.Redo();
            Assert.Equal(new[] { "a", "b" }, log);
            // A new command drops the redo history.
            executor.Execute(new AppendCommand(log, "d"));
            executor.Redo();
            Assert.Equal(new[] { "a", "b", "d" }, log);
            executor.Undo();
            executor.Undo();
            executor.Undo();
            executor.Undo();
            Assert.Empty(log);
            // Twelve calls are made but the count is 10. The Redo after "d" and the fourth Undo
            // have nothing to act on, and they do not notify.
            Assert.Equal(10, notified);
        }

        [Fact]
        public void UndoHistory_DropsTheOldestPastCapacity()
        {
            var log = new List<string>();
            var executor = new EditorCommandExecutor(2);
            foreach (var value in new[] { "a", "b", "c" })
            {
                executor.Execute(new AppendCommand(log, value));
            }

            executor.Undo();
            executor.Undo();
            // With a capacity of 2, only "c" and "b" stay in the history, so the third Undo finds
            // nothing and "a" remains.
            executor.Undo();
            Assert.Equal(new[] { "a" }, log);
        }

        [Fact]
        public void DropoutStack_OrdersNewestFirstAndWrapsAround()
        {
            var stack = new DropoutStack<int>(3);
            foreach (var value in new[] { 1, 2, 3, 4 })
            {
                stack.Push(value);
            }

            // A capacity of 3 drops the oldest value, 1, when 4 is pushed, and the rest come out
            // newest first.
            Assert.Equal(new[] { 4, 3, 2 }, stack.ToArray());
            Assert.Equal(4, stack.Pop());
            Assert.Equal(3, stack.Peek());
            stack.Clear();
            Assert.Empty(stack);
            stack.Push(9);
            Assert.Equal(new[] { 9 }, stack.ToArray());
        }
    }
}
