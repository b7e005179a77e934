using System;
using System.IO;
using System.Text;

namespace LorveRel.Log.ThreadLog
{
    /// <summary>
    /// The log file behind SonicLog: one line per message (time, message type, text) appended to
    /// the file named by the LogFile setting, relative to the application folder. Calls from
    /// several threads are serialised by one lock.
    /// </summary>
    public sealed class SysLog
    {
        private static readonly object _LockObj = new object();
        private static StreamWriter _Writer;

        public static void Write(string pcMessage, LogMsgType poMsgType)
        {
            lock (_LockObj)
            {
                // Opened on first use and kept open until Dispose; readers may still share it.
                if (_Writer == null)
                {
                    string lcFile = Path.Combine(Security.AppEnv.LocalPath, AppConfig.DefConfig.ReadString("LogFile"));
                    _Writer = new StreamWriter(new FileStream(lcFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
                    _Writer.AutoFlush = true;
                }
                _Writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + poMsgType + " " + pcMessage);
            }
        }

        /// <summary>
        /// Closes the file; the next Write opens it again.
        /// </summary>
        public static void Dispose()
        {
            lock (_LockObj)
            {
                if (_Writer != null)
                {
                    _Writer.Close();
                    _Writer = null;
                }
            }
        }
    }
}
