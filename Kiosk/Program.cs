using NLog;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Kiosk
{
    /// <summary>
    /// The program's start: dotnet run --project Kiosk -- &lt;database file&gt; [&lt;settings file&gt;].
    /// Builds the services from the settings, runs until Ctrl+C or SIGTERM, then stops them. A
    /// soft reboot stops the services and builds them again from the database's settings; a
    /// reboot stops them and ends the program with <see cref="RebootExitCode"/>.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The exit code when a service asked for the machine to be rebooted.
        /// </summary>
        public const int RebootExitCode = 3;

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

            int exitCode = 0;
            bool stopRequested = false;
            bool softReboot = false;
            using (var wake = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopRequested = true; wake.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stopRequested = true; wake.Set(); }))
                {
                    while (true)
                    {
                        // The settings file is stored in the database at the first build, so a
                        // soft reboot reads the settings from the database alone.
                        var services = new Services(databaseFile, settingsFile);
                        settingsFile = null;
                        services.SoftReboot += (s, e) => { softReboot = true; wake.Set(); };
                        services.Reboot += (s, e) => { exitCode = RebootExitCode; wake.Set(); };
                        services.Start();
                        logger.Info("Kiosk running; Ctrl+C stops it");
                        wake.Wait();
                        wake.Reset();
                        services.Stop();
                        if (stopRequested || exitCode != 0 || !softReboot)
                        {
                            break;
                        }
                        softReboot = false;
                        logger.Info("Soft reboot: building the services again");
                    }
                }
            }
            if (exitCode == RebootExitCode)
            {
                logger.Warn($"Reboot asked for; this program does not reboot the machine and ends with exit code {exitCode}");
            }
            logger.Info("Kiosk stopped");
            LogManager.Shutdown();
            return exitCode;
        }
    }
}
