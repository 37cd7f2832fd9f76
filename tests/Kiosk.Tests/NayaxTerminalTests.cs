/*
 * These tests make a `VPOS` terminal through `NayaxTerminal.Factory` and connect it to a scripted
 * terminal over a pseudo-terminal pair. xUnit makes a new instance for each test, so every test
 * gets its own pty pair, database and script process. `StartTerminal` writes the port settings,
 * subscribes to the terminal's events and starts it. Each event is recorded as a string, and
 * `completed` is set on the sale result. `Dispose` tears everything down in reverse order.
 */
using Service.Configuration.Enums;
using Service.Device;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The Nayax terminal as the program makes it (VPOS over lowlevel_serial) against the stand-in
    /// terminal (stubs/Nayax/terminal.sh) on the far end of a socat pty pair; its card holds 5.00.
    /// </summary>
    public sealed class NayaxTerminalTests : IDisposable
    {
        private readonly PtyPair pty = new PtyPair();
        private readonly TempDatabase db = new TempDatabase();
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// Set by the `SaleTransactionCompleted` handler, so a test can wait for the sale result
        /// with a timeout.
        /// </summary>
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();
        private readonly Process terminal;
        /// <summary>
        /// Null until `StartTerminal` runs, which is why `Dispose` uses `?.`.
        /// </summary>
        private INayaxTerminal nayax;

        public NayaxTerminalTests()
        {
            // The script is started on the device end before the test connects the kiosk end.
            terminal = Run("sh", $"{Script()} {pty.DeviceEnd} 500 3132333435363738 NX0001");
        }

        [Fact]
        public void ASaleWithinTheFundsIsApprovedWithTheCardId()
        {
            StartTerminal();
            Assert.Equal("NX0001", nayax.GetSerialNumber());
            // 2.50 is below the card's 5.00, so the terminal approves the sale and reports the
            // card id first.
            nayax.SaleSession(2.50m);
            Assert.True(completed.Wait(10000));
            Assert.Equal(new[] { "SessionBegin", "CardRead 12345678", "Completed True" }, Events());
        }

        [Fact]
        public void ASaleOverTheFundsIsDenied()
        {
            StartTerminal();
            nayax.SaleSession(7.25m);
            Assert.True(completed.Wait(10000));
            // For 7.25, above 5.00, the session begins and is denied, and no `CardRead` event is
            // raised.
            Assert.Equal(new[] { "SessionBegin", "Completed False" }, Events());
        }

        public void Dispose()
        {
            // The terminal is stopped before the script is killed and the pty removed, and the
            // database is disposed last.
            nayax?.Stop();
            if (!terminal.HasExited)
            {
                terminal.Kill();
                terminal.WaitForExit(5000);
            }
            pty.Dispose();
            db.Dispose();
        }

        private void StartTerminal()
        {
            var config = db.Services.Configuration;
            config.SetValue(SettingNames.DEVICES_NAYAXTERMINAL, "VPOS");
            config.SetValue(SettingNames.DEVICES_NAYAXTERMINALPORT, pty.KioskEnd);
            nayax = NayaxTerminal.Factory(config, new DeviceService());
            // The "VPOS" setting must make the factory build a `VPOS`.
            Assert.IsType<VPOS>(nayax);
            nayax.SoftReboot += (s, e) => Add("SoftReboot");
            nayax.SessionBegin += (s, e) => Add("SessionBegin");
            nayax.CardRead += (s, card) => Add("CardRead " + card);
            nayax.SaleTransactionCompleted += (s, approved) =>
            {
                Add("Completed " + approved);
                completed.Set();
            };
            nayax.Start();
            // `Status` is passed as the condition, so the wait lasts until the terminal reports
            // ready, for at most 10 seconds.
            Assert.True(SpinWait.SpinUntil(nayax.Status, 10000));
        }

        private void Add(string name)
        {
            // Handlers add under the same lock that `Events` takes, so the test's snapshot never
            // overlaps an add.
            lock (events)
            {
                events.Add(name);
            }
        }

        private string[] Events()
        {
            lock (events)
            {
                return events.ToArray();
            }
        }

        private static Process Run(string file, string arguments)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(file, arguments)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                },
            };
            process.Start();
            // Output and error are read asynchronously so the script's pipes keep draining and it
            // never blocks on a write.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private static string Script([CallerFilePath] string testFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "../../stubs/Nayax/terminal.sh"));
        }
    }
}
