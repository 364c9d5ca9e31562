using System;
using System.IO;
using System.Text;
using GardeMex;

namespace Logger
{
    /// <summary>
    /// The instrument's event log: one line per entry, appended to Events.txt under
    /// PathManager.LogPath, the folder the log export copies. A line follows the layout
    /// "%DATE%\t%LEVEL%\t%BARCODE%\t%MESSAGE%"; tags other than DATE, LEVEL and MESSAGE are
    /// filled by the ProcessConfigurationTag handlers (the chip barcode, from the context).
    /// </summary>
    public class Log
    {
        private static readonly object sync = new object();
        private static Log activeLog;

        private string name;
        private string layout = "%DATE%\t%LEVEL%\t%BARCODE%\t%MESSAGE%";

        public event ProcessConfigurationTagHandler ProcessConfigurationTag;

        private Log(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The log the static Append methods write to: "Events", the one log the automation
        /// interface reports.
        /// </summary>
        public static Log ActiveLog
        {
            get
            {
                lock (sync)
                {
                    if (activeLog == null)
                    {
                        activeLog = new Log("Events");
                    }
                    return activeLog;
                }
            }
        }

        private string FileName
        {
            get { return Path.Combine(PathManager.LogPath, name + ".txt"); }
        }

        public static void Append(string message)
        {
            Append(LogEventLevel.Informational, message);
        }

        public static void AppendError(string message)
        {
            Append(LogEventLevel.Error, message);
        }

        public static void Append(LogEventLevel level, string message)
        {
            ActiveLog.Write(level, message);
        }

        /// <summary>
        /// A log that cannot be written loses the line; logging never stops the caller.
        /// </summary>
        private void Write(LogEventLevel level, string message)
        {
            string line = Format(level, message);
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(PathManager.LogPath);
                    File.AppendAllText(FileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private string Format(LogEventLevel level, string message)
        {
            // Split on '%', the odd parts of the layout are tag names.
            string[] parts = layout.Split('%');
            StringBuilder line = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 0)
                {
                    line.Append(parts[i]);
                }
                else if (parts[i] == "DATE")
                {
                    line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                }
                else if (parts[i] == "LEVEL")
                {
                    line.Append(level);
                }
                else if (parts[i] == "MESSAGE")
                {
                    line.Append(message);
                }
                else
                {
                    line.Append(TagValue(parts[i]));
                }
            }
            return line.ToString();
        }

        private string TagValue(string tag)
        {
            ProcessConfigurationTagArgs args = new ProcessConfigurationTagArgs(tag);
            ProcessConfigurationTagHandler handler = ProcessConfigurationTag;
            if (handler != null)
            {
                handler(this, args);
            }
            return args.TagValue;
        }
    }
}
