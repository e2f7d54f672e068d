/*
 * Starts the Windows Forms application: installs an assembly resolver reading from a directory
 * named by an environment variable, then creates the main form, hands it to the logger and runs
 * it.
 */
using System;
using System.Windows.Forms;

namespace zenbeno
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Registered before ERPService is constructed so assembly loads requested while
            // building the form can reach the resolver.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            ERPService erpService = new ERPService();
            Common.Logger.mainForm = erpService;
            Application.Run(erpService);
            // Runs only after Application.Run returns, when the main form has closed.
            Serilog.Log.Information("Teste");
        }

        static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string erpBaseDirectory = Environment.GetEnvironmentVariable("PERCURSOSGP100");
            if (string.IsNullOrEmpty(erpBaseDirectory))
                return null;
            // Only the simple name is used, so version and culture are ignored when matching the
            // file.
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(args.Name);
            var assemblyFileToLoad = System.IO.Path.Combine(erpBaseDirectory, assemblyName.Name + ".dll");
            if (System.IO.File.Exists(assemblyFileToLoad))
                return System.Reflection.Assembly.LoadFile(assemblyFileToLoad);
            else
                return null;
        }
    }
}
