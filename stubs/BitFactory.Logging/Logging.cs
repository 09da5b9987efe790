// Stands in for the BitFactory.Logging library: a memory logger (ring of the last entries) and a file logger (appends lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BitFactory.Logging
{
    public abstract class Logger
    {
        public void LogInfo(object message) { Log(DateTime.Now, "Info", message); }

        public void LogStatus(object message) { Log(DateTime.Now, "Status", message); }

        public void LogWarning(object message) { Log(DateTime.Now, "Warning", message); }

        public void LogError(object message) { Log(DateTime.Now, "Error", message); }

        public void LogFatal(object message) { Log(DateTime.Now, "Fatal", message); }

        protected internal abstract void Log(DateTime time, string severity, object message);
    }

    public class MemoryLogger : Logger
    {
        private readonly Queue<KeyValuePair<DateTime, KeyValuePair<string, object>>> entries;
        private readonly int capacity;

        public MemoryLogger(int capacity)
        {
            this.capacity = capacity;
            this.entries = new Queue<KeyValuePair<DateTime, KeyValuePair<string, object>>>(capacity);
        }

        protected internal override void Log(DateTime time, string severity, object message)
        {
            lock (this.entries)
            {
                if (this.entries.Count == this.capacity)
                    this.entries.Dequeue();
                this.entries.Enqueue(new KeyValuePair<DateTime, KeyValuePair<string, object>>(time, new KeyValuePair<string, object>(severity, message)));
            }
        }

        // Moves every buffered entry, oldest first, to the target logger.
        public void TransferTo(Logger target)
        {
            lock (this.entries)
            {
                while (this.entries.Count > 0)
                {
                    var entry = this.entries.Dequeue();
                    target.Log(entry.Key, entry.Value.Key, entry.Value.Value);
                }
            }
        }
    }

    public class FileLogger : Logger
    {
        private readonly string path;

        public FileLogger(string path)
        {
            this.path = path;
        }

        protected internal override void Log(DateTime time, string severity, object message)
        {
            File.AppendAllText(this.path, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", time, severity, message, Environment.NewLine));
        }
    }
}
