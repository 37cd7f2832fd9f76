/*
 * Drives the AE281U5M bill validator and the PcProxPlus badge reader through a DeviceService and
 * the devices' own factories. Each device is fed by writing to a temporary file, and its events
 * are collected in a BlockingCollection. Each test writes the settings into a fresh TempDatabase,
 * lets the factory choose the class, subscribes to the event and only then writes input. A TryTake
 * of up to 5000 ms expects an event; a TryTake of 500 ms that takes nothing shows an event did not
 * come.
 */
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The bill validator over the MPOST stand-in and the badge reader over the pcProx stand-in
    /// (stubs/pcProx, built into the tests' folder before they run), joined as the program joins
    /// them.
    /// </summary>
    public class BillAndBadgeTests
    {
        /// <summary>
        /// The native environment, which the pcProx stand-in reads.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// The file is created empty so it exists before a device is pointed at it; the Guid in "N"
        /// form makes each name unique, so no two tests share a file.
        /// </summary>
        private static string TempFile(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), $"kiosk-{name}-{Guid.NewGuid():N}");
            File.WriteAllText(file, string.Empty);
            return file;
        }

        /// <summary>
        /// Each call gets its own DeviceService: the factory builds the device from the settings
        /// already in config, StartAll starts it, and GetDevice&lt;T&gt; returns it by interface so
        /// the caller's IsType check sees which class was chosen.
        /// </summary>
        private static T StartDevice<T>(ServiceConfiguration config, Func<ServiceConfiguration, DeviceService, IDevice> factory) where T : IDevice
        {
            var service = new DeviceService();
            service.AddDevice(factory(config, service));
            service.StartAll();
            return service.GetDevice<T>();
        }

        private static IBillValidator StartBillValidator(ServiceConfiguration config, string port, BlockingCollection<int> bills)
        {
            // These settings must be written before StartDevice runs the factory on this config;
            // the port setting is the temporary file's path.
            config.SetValue(SettingNames.DEVICES_BILLVALIDATORREADER, billValidatorTypes.AE281U5M);
            config.SetValue(SettingNames.DEVICES_BILLVALIDATORPORT, port);
            var validator = StartDevice<IBillValidator>(config, BillValidator.Factory);
            Assert.IsType<AE281U5M>(validator);
            // Subscribed before EnableAcceptance and before any input is written, so no bill is
            // raised unseen.
            validator.BillInserted += (s, e) => bills.Add(e.Denomination);
            validator.EnableAcceptance();
            return validator;
        }

        private static IRfidReader StartBadgeReader(ServiceConfiguration config, int cardBits, string badgeFile, BlockingCollection<string> badges)
        {
            // Overwrite 1 replaces the path a previous test set, so each reader reads its own new
            // file.
            setenv("PCPROX_BADGE_FILE", badgeFile, 1);
            config.SetValue(SettingNames.DEVICES_RFIDREADER, rfidReaderTypes.PcProxPlus);
            config.SetValue(SettingNames.DEVICES_RFIDREADER_CARDBITS, cardBits);
            var reader = StartDevice<IRfidReader>(config, RfidReader.Factory);
            Assert.IsType<PcProxPlus>(reader);
            reader.BadgeScanned += (s, badge) => badges.Add(badge);
            return reader;
        }

        [Fact]
        public void AnInsertedBillReachesTheProgramWithItsDenomination()
        {
            using (var db = new TempDatabase())
            {
                string port = TempFile("bills");
                var bills = new BlockingCollection<int>();
                var validator = StartBillValidator(db.Services.Configuration, port, bills);
                Assert.True(validator.Status());
                // A second start, as a retry makes it, still reports each bill once.
                validator.Start();

                // One line per bill: appending "20\n" presents a 20.
                File.AppendAllText(port, "20\n");
                Assert.True(bills.TryTake(out int bill, 5000));
                // Nothing within 500 ms shows the second Start added no second report of the bill.
                Assert.False(bills.TryTake(out _, 500));
                validator.Stop();
                File.Delete(port);
                Assert.Equal(20, bill);
            }
        }

        [Fact]
        public void ABillOfADisabledValueOrWithAcceptanceDisabledIsNotTaken()
        {
            using (var db = new TempDatabase())
            {
                string port = TempFile("bills");
                var bills = new BlockingCollection<int>();
                var validator = StartBillValidator(db.Services.Configuration, port, bills);

                // 2 is a value the acceptor knows but the validator does not enable.
                File.AppendAllText(port, "2\n5\n");
                // The 2 written first raised nothing, so the first bill taken is already the 5.
                Assert.True(bills.TryTake(out int bill, 5000));
                Assert.Equal(5, bill);

                validator.DisableAcceptance();
                File.AppendAllText(port, "10\n");
                // With acceptance disabled, a 10 raises nothing within 500 ms.
                Assert.False(bills.TryTake(out bill, 500));
                validator.Stop();
                File.Delete(port);
            }
        }

        [Fact]
        public void APresentedBadgeReachesTheProgramWithItsNumber()
        {
            using (var db = new TempDatabase())
            {
                string badgeFile = TempFile("badge");
                var badges = new BlockingCollection<string>();
                var reader = StartBadgeReader(db.Services.Configuration, 26, badgeFile, badges);
                // A second start, as a retry makes it, leaves one reader polling: while the
                // program handles a badge, no other badge is read.
                reader.Start();
                // The second handler blocks on this event, so the reader stays inside its
                // BadgeScanned call after the first handler has queued the badge.
                var handled = new ManualResetEventSlim();
                reader.BadgeScanned += (s, b) => handled.Wait();

                File.WriteAllText(badgeFile, "12345");
                Assert.True(badges.TryTake(out string badge, 5000));
                File.WriteAllText(badgeFile, "54321");
                // A number written while the handler is blocked is not reported; a second polling
                // reader left by the repeated Start would have reported it.
                Assert.False(badges.TryTake(out _, 500));
                handled.Set();
                reader.Stop();
                File.Delete(badgeFile);
                Assert.Equal("12345", badge);
            }
        }

        [Fact]
        public void AHeldBadgeIsReportedOnceAndAgainAfterItsRemoval()
        {
            using (var db = new TempDatabase())
            {
                // A badge of more than 32 bits.
                string badgeFile = TempFile("badge");
                var badges = new BlockingCollection<string>();
                var reader = StartBadgeReader(db.Services.Configuration, 40, badgeFile, badges);

                // 5000000000 is above 4294967295, the largest 32-bit unsigned value, so with 40
                // card bits it must come back whole.
                File.WriteAllText(badgeFile, "5000000000");
                Assert.True(badges.TryTake(out string badge, 5000));
                Thread.Sleep(300);
                // Emptying the file takes the badge away; the 300 ms before it, with the badge
                // held, must bring no repeat.
                File.WriteAllText(badgeFile, string.Empty);
                Thread.Sleep(300);
                File.WriteAllText(badgeFile, "5000000000");
                Assert.True(badges.TryTake(out badge, 5000));
                Thread.Sleep(300);
                reader.Stop();
                File.Delete(badgeFile);
                Assert.Equal("5000000000", badge);
                // Nothing else was queued, so the badge was reported once per presentation, twice
                // in all.
                Assert.Empty(badges);
            }
        }
    }
}
