using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Logging of the data layer. Every entry goes to System.Diagnostics.Trace, so the application
    /// chooses where it is written by adding a trace listener; errors are also shown through MsgBox.
    /// </summary>
    public static class ErrorLog
    {
        [ThreadStatic]
        private static Dictionary<string, Stopwatch> s_timers;

        public static void Show(string message)
        {
            Trace.WriteLine(message, "Show");
            MsgBox.Show(message);
        }

        public static void OutDB(string name, string message, bool bEnterEvent)
        {
            Trace.WriteLine(name + ": " + message, bEnterEvent ? "DB enter" : "DB");
        }

        public static void Out(string name, string message, bool flag = false)
        {
            Trace.WriteLine(name + ": " + message, "Out");
        }

        public static void OutOnStartUp(string title, string message)
        {
            Trace.WriteLine(title + ": " + message, "StartUp");
        }

        public static void Start(string name)
        {
            if (s_timers == null)
            {
                s_timers = new Dictionary<string, Stopwatch>();
            }
            s_timers[name] = Stopwatch.StartNew();
        }

        public static void End(string name)
        {
            Stopwatch watch;
            if (s_timers != null && s_timers.TryGetValue(name, out watch))
            {
                Trace.WriteLine(name + ": " + watch.ElapsedMilliseconds + " ms", "Time");
                s_timers.Remove(name);
            }
        }

        public static void ShowError(Exception ex)
        {
            ShowError(ex, 0, null);
        }

        public static void ShowError(Exception ex, ErrorLevel level)
        {
            ShowError(ex, (int)level, null);
        }

        public static void ShowError(Exception ex, EnumLogInfoType type, string messageId)
        {
            ShowError(ex, (int)type, messageId);
        }

        /// <summary>
        /// Logs the error and, with ShowErrorMsg.No, shows nothing.
        /// </summary>
        public static void ShowError(Exception ex, ShowErrorMsg show)
        {
            Trace.WriteLine(ex.ToString(), "Error");
            if (show == ShowErrorMsg.Yes)
            {
                MsgBox.Show(ex.Message, "Error", MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
        }

        /// <summary>
        /// Logs the error with its level and shows it; a message id puts its localized text first.
        /// </summary>
        public static void ShowError(Exception ex, int level, string messageId = null)
        {
            Trace.WriteLine(ex.ToString(), "Error " + level);
            string text = messageId == null ? ex.Message : MsgBox.ID2Msg_Localization(messageId) + "\n\n" + ex.Message;
            MsgBox.Show(text, "Error", MsgBoxButtons.OK, level == (int)ErrorLevel.Warning ? MsgBoxIcon.Warn : MsgBoxIcon.Error);
        }
    }
}
