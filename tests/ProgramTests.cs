/*
 * Runs the built program under mono in its own process and checks that it integrates a queued
 * article unaided. It polls every 200 ms for at most 100 rounds, about 20 seconds, until the queue
 * empties or the process exits.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace zenbeno.Tests
{
    public class ProgramTests : QueueTest
    {
        [Fact]
        public void TheProgramLoadsTheErpFromItsInstallFolderAndIntegratesWhenShown()
        {
            AddArticle("A1", 0);
            // The program's own build, which holds no ERP assembly: it must load it from %PERCURSOSGP100%.
            string exe = Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../src/bin/Debug/net48/zenbeno.exe"));
            // With no ERP assembly beside the executable, success shows it was loaded from
            // elsewhere.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(exe), "ErpEngine.dll")));

            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() }))
            {
                for (int i = 0; i < 100 && !program.HasExited && (int)Execute("SELECT COUNT(*) FROM Erp_Integracao_Artigos") > 0; i++)
                    Thread.Sleep(200);
                if (!program.HasExited)
                    program.Kill();
            }

            Assert.Equal(1, Execute("SELECT COUNT(*) FROM Erp_Integracao_Log WHERE strReferencia = 'A1'"));
        }
    }
}
