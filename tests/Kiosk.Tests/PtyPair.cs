using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made by socat: the kiosk opens one end, a stand-in device the other.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process socat;

        public string KioskEnd { get; } = Path.Combine(Path.GetTempPath(), "kiosk-pty-" + Guid.NewGuid().ToString("N"));
        public string DeviceEnd { get; } = Path.Combine(Path.GetTempPath(), "device-pty-" + Guid.NewGuid().ToString("N"));

        public PtyPair()
        {
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={KioskEnd} pty,raw,echo=0,link={DeviceEnd}") { UseShellExecute = false });
            Assert.True(SpinWait.SpinUntil(() => File.Exists(KioskEnd) && File.Exists(DeviceEnd), 10000));
        }

        public void Dispose()
        {
            if (!socat.HasExited)
            {
                socat.Kill();
                socat.WaitForExit(5000);
            }
            // Killed, socat leaves its links behind.
            File.Delete(KioskEnd);
            File.Delete(DeviceEnd);
        }
    }
}
