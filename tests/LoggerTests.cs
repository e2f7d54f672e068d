/*
 * Checks that Logger puts each entry at the top of the window's log grid, keeps at most a thousand
 * rows and appends to a day file under SystemInfo.LOGPATH, and that a failed write becomes an
 * error row. Dispose restores the shared static path and form.
 */
using System;
using System.IO;
using Xunit;
using zenbeno.Common;

namespace zenbeno.Tests
{
    public class LoggerTests : IDisposable
    {
        private readonly ERPService window = new ERPService();
        private readonly string logPath = SystemInfo.LOGPATH;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LoggerTests()
        {
            // Reading Handle creates the window handle before Logger writes to the grid.
            _ = window.Handle;
            Logger.mainForm = window;
        }

        public void Dispose()
        {
            Logger.mainForm = null;
            SystemInfo.LOGPATH = logPath;
            window.Dispose();
        }

        [Fact]
        public void NewestEntryGoesOnTopOfAtMostAThousandRowsAndIntoTheDayFile()
        {
            SystemInfo.LOGPATH = folder;
            // The warning is the 1001st entry. With newest first, row 0 is the warning, row 1 is
            // entry 1000 and row 999 is entry 2, so entry 1 was dropped.
            for (int i = 1; i <= 1000; i++)
                Logger.WriteEntry("entry " + i);
            Logger.WriteEntry("queue unreachable", System.Diagnostics.EventLogEntryType.Warning);

            Assert.Equal(1000, window.dgvLog.RowCount);
            Assert.Equal("[WARNING]", window.dgvLog.Rows[0].Cells[1].Value);
            Assert.Equal("queue unreachable", window.dgvLog.Rows[0].Cells[2].Value);
            Assert.Equal("entry 1000", window.dgvLog.Rows[1].Cells[2].Value);
            Assert.Equal("entry 2", window.dgvLog.Rows[999].Cells[2].Value);
            // The file, named for today as yyyyMMdd.txt, still holds entry 1, so only the grid is
            // capped.
            string file = File.ReadAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            Assert.Contains("[INFO] entry 1\n", file);
            Assert.EndsWith("[WARNING] queue unreachable" + Environment.NewLine, file);
        }

        [Fact]
        public void AFileThatCannotBeWrittenGivesAnErrorRowAndNoException()
        {
            SystemInfo.LOGPATH = Path.GetTempFileName(); // a file where the folder should be

            Logger.WriteEntry("article integrated");

            Assert.Equal("[ERROR]", window.dgvLog.Rows[0].Cells[1].Value);
            Assert.StartsWith("An error occurred trying to write to the log file.", (string)window.dgvLog.Rows[0].Cells[2].Value);
            Assert.Equal("article integrated", window.dgvLog.Rows[1].Cells[2].Value);
        }
    }
}
