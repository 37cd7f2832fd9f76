using NLog;
using System;
using System.IO;

namespace Kiosk.Tests
{
    /// <summary>
    /// A new SQLite file made by the program's own schema code, with the services the start
    /// builds on it; the file is deleted on dispose.
    /// </summary>
    public sealed class TempDatabase : IDisposable
    {
        static TempDatabase()
        {
            // The program's logging; the serial command runner needs a configuration.
            LogManager.Setup().LoadConfigurationFromFile(Path.Combine(AppContext.BaseDirectory, "NLog.config"));
        }

        public string File { get; } = Path.Combine(Path.GetTempPath(), "kiosk-test-" + Guid.NewGuid().ToString("N") + ".db");
        public Services Services { get; }

        public TempDatabase(string settingsFile = null)
        {
            Services = new Services(File, settingsFile);
        }

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            System.IO.File.Delete(File);
        }
    }
}
