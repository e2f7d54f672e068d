using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace zenbeno.Common
{
    public static class Logger
    {
        /// <summary>
        /// Must be set for entries to reach the on-screen grid.
        /// </summary>
        public static ERPService mainForm = null;

        /// <summary>
        /// Held while the day file is created and appended to, so entries of two threads never collide.
        /// </summary>
        private static readonly object logFileLock = new object();

        /// <summary>
        /// Get the open main form, if any.
        /// </summary>
        //--------------------------------------
        public static ERPService GetMainForm()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is ERPService)
                    return (ERPService)form;
            }

            return null;
        }

        /// <summary>
        /// Write a log entry.
        /// </summary>
        //---------------------------------------------------
        /// <param name="message">Message to be logged</param>
        /// <param name="type">Log entry type. Information, Warning or Error</param>
        public static void WriteEntry(String message, EventLogEntryType type = EventLogEntryType.Information)
        {
            // Types other than these three get an empty tag.
            string entryMessage = string.Empty;
            switch (type)
            {
                case EventLogEntryType.Information:
                    {
                        entryMessage = "[INFO]";
                    }
                    break;
                case EventLogEntryType.Warning:
                    {
                        entryMessage = "[WARNING]";
                    }
                    break;
                case EventLogEntryType.Error:
                    {
                        entryMessage = "[ERROR]";
                    }
                    break;
                default:
                    break;
            }

            // The grid row is written before the file, so it appears even when the file write
            // fails.
            writeOnDataGridViewLog(message, entryMessage);

            try
            {
                // An empty LOGPATH falls back to a log folder relative to the current working
                // directory.
                string fileLogPath
                    = SystemInfo.LOGPATH == string.Empty ? ".\\log\\" : SystemInfo.LOGPATH;

                if (!System.IO.Directory.Exists(fileLogPath))
                {
                    System.IO.Directory.CreateDirectory(fileLogPath);
                }

                if (!fileLogPath.EndsWith("\\")) fileLogPath += "\\";
                // One file per local calendar day, e.g. 20240315.txt.
                fileLogPath += DateTime.Now.ToString("yyyyMMdd") + ".txt";

                lock (logFileLock)
                {
                    // Create the file.
                    if (!System.IO.File.Exists(fileLogPath))
                    {
                        System.IO.File.Create(fileLogPath).Dispose();
                    }

                    using (System.IO.StreamWriter sw = System.IO.File.AppendText(fileLogPath))
                    {
                        // The leading newline leaves a blank line before each entry.
                        sw.WriteLine("\n" + DateTime.Now.ToString() + " - " + entryMessage + " " + message);
                        sw.Flush();
                    }
                }
            }
            catch (Exception Ex)
            {
                string error = "An error occurred trying to write to the log file.\n";

                // File failures are reported only to the grid, never rethrown, so logging cannot
                // break the caller.
                writeOnDataGridViewLog(error + Ex.Message, "[ERROR]");
            }
        }

        /// <summary>
        /// Write message on DataViewGrid.
        /// </summary>
        //------------------------------------------------------
        /// <param name="message">Message to write on log file.</param>
        /// <param name="type">Message type.</param>
        public static void writeOnDataGridViewLog(string message, string type)
        {
            // Nothing is shown on screen until mainForm is assigned and has its window handle, nor
            // once it is disposed; the file write below still happens.
            if (mainForm != null && mainForm.IsHandleCreated)
            {
                string[] row = new string[] { DateTime.Now.ToString(), type, message };
                // Invoke marshals the grid update onto the UI thread, so callers on background
                // threads block until the form processes it.
                mainForm.Invoke(new Action(() =>
                {

                    mainForm.dgvLog.Rows.Insert(0, row);

                    // RowCount includes the new row at index 0, so trimming from the bottom keeps
                    // the newest 1000 entries and drops the oldest.
                    int counter = mainForm.dgvLog.RowCount;
                    while (counter > 1000)
                    {
                        try
                        {
                            mainForm.dgvLog.Rows.RemoveAt(counter - 1);
                        }
                        catch (Exception)
                        {
                        }
                        counter--;
                    }
                }));
            }
        }
    }
}
