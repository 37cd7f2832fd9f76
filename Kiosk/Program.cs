using NLog;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Kiosk
{
    /// <summary>
    /// The program's start: dotnet run --project Kiosk -- &lt;database file&gt; [&lt;settings file&gt;].
    /// Builds the services from the settings, runs until Ctrl+C or SIGTERM, then stops them.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Kiosk <database file> [<settings file>]");
                return 2;
            }
            string databaseFile = Path.GetFullPath(args[0]);
            string settingsFile = args.Length > 1 ? Path.GetFullPath(args[1]) : null;

            // The shipped files (NLog.config, Schema.sql, Resources/Language) are read relative to
            // the program's folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            LogManager.Setup().LoadConfigurationFromFile(Path.Combine(AppContext.BaseDirectory, "NLog.config"));
            Logger logger = LogManager.GetCurrentClassLogger();

            using (var stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stop.Set(); }))
                {
                    var services = new Services(databaseFile, settingsFile);
                    services.Start();
                    logger.Info("Kiosk running; Ctrl+C stops it");
                    stop.Wait();
                    services.Stop();
                }
            }
            logger.Info("Kiosk stopped");
            LogManager.Shutdown();
            return 0;
        }
    }
}
