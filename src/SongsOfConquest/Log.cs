/*
 * A static log hub. Entries in four categories go to whichever handler is assigned to OnLog, and
 * entries logged before any handler exists are buffered and replayed once one is assigned.
 * Debug-button and clear requests pass straight to their own subscriber delegates without being
 * stored here.
 */
using System;
using System.Collections.Generic;

namespace SongsOfConquest
{
    public static class Log
    {
        private static Action<Entry> _onLog;
        /// <summary>
        /// Assigning replaces any previous handler instead of adding to it, and immediately flushes
        /// buffered entries to the new one; assigning null keeps the buffer.
        /// </summary>
        public static Action<Entry> OnLog
        {
            get => _onLog;
            set
            {
                _onLog = value;
                TriggerUnlistenedEntries();
            }
        }
        private static List<Entry> UnlistenedEntries;

        public static Action<string, DebugButton> OnDebugButtonAdded;
        public static Action<DebugButton> OnDebugButtonRemoved;

        public static Action OnClear;

        public static void Info(string message)
        {
            // Entries are stamped in UTC; TimeString converts them to local time for display.
            LogAction(new Entry(DateTime.UtcNow, message, Category.Info));
        }

        public static void Gameplay(string message)
        {
            LogAction(new Entry(DateTime.UtcNow, message, Category.Gameplay));
        }

        public static void Warning(string message)
        {
            LogAction(new Entry(DateTime.UtcNow, message, Category.Warning));
        }

        public static void Debug(string message)
        {
            LogAction(new Entry(DateTime.UtcNow, message, Category.Debug));
        }

        /// <summary>
        /// The button is returned so that the caller can later pass the same instance to
        /// RemoveDebugButton; with no subscriber, nothing displays it.
        /// </summary>
        public static DebugButton AddDebugButton(string text, Action callback)
        {
            var button = new DebugButton(callback);
            OnDebugButtonAdded?.Invoke(text, button);
            return button;
        }
        public static void RemoveDebugButton(DebugButton debugButton)
        {
            OnDebugButtonRemoved?.Invoke(debugButton);
        }

        private static void LogAction(Entry entry)
        {
            if (_onLog != null)
            {
                _onLog(entry);
                return;
            }

            // The buffer is created lazily and grows without limit until a handler is assigned.
            if (UnlistenedEntries == null)
            {
                UnlistenedEntries = new List<Entry>();
            }
            UnlistenedEntries.Add(entry);
        }

        public static void Clear()
        {
            OnClear?.Invoke();
        }

        private static void TriggerUnlistenedEntries()
        {
            if (_onLog == null)
            {
                return;
            }
            
            if (UnlistenedEntries != null && UnlistenedEntries.Count > 0)
            {
                for (var i = 0; i < UnlistenedEntries.Count; i++)
                {
                    _onLog(UnlistenedEntries[i]);
                }
                // The list is dropped after replay and is only created again if an entry is logged
                // while no handler is assigned.
                UnlistenedEntries.Clear();
                UnlistenedEntries = null;
            }
        }

        public enum Category
        {
            Gameplay,
            Info,
            Warning,
            Debug
        }
        
        public class Entry
        {
            public Entry(DateTime timestamp, string message, Category category)
            {
                Timestamp = timestamp;
                Message = message;
                Category = category;
            }

            public DateTime Timestamp { get; private set; }
            public string Message { get; private set; }
            public Category Category { get; private set; }

            /// <summary>
            /// A stored UTC time is shown in local time; e.g. 14:05:09 UTC appears as 16:05:09 on a
            /// machine at UTC+2.
            /// </summary>
            public string TimeString => Timestamp.ToLocalTime().ToString("HH:mm:ss") ;
        }
        
        public class DebugButton
        {
            public Action Callback;

            public DebugButton(Action callback)
            {
                Callback = callback;
            }
        }
    }
}
