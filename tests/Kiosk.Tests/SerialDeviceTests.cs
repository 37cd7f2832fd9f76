/*
 * Three tests run the scale, the sensor board and the UCB controller through their factories. Each
 * one talks to a stub device from `Stubs.Devices` over a new `PtyPair`. Each test gives the stub
 * the device end and the factory the kiosk end through settings, sets the stub's state, then
 * starts both and waits with timeouts for the expected readings or replies. `Submit` turns a
 * serial command's `CommandComplete` event into a bool.
 */
using Service.Configuration.Enums;
using Service.Device;
using Stubs.Devices;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The serial devices as their factories make them, against the stand-in devices on the far
    /// end of a pseudo-terminal pair. They run alone, after the other classes, so that a busy
    /// test host does not delay a reply until the next one has come.
    /// </summary>
    [Collection("SerialDevices")]
    public class SerialDeviceTests
    {
        [Fact]
        public void AWeightSetOnTheScaleRaisesWeightChangeAndThenWeightReading()
        {
            using (var db = new TempDatabase())
            using (var pty = new PtyPair())
            {
                var standIn = new ScaleDevice(pty.DeviceEnd);
                standIn.Start();
                db.Services.Configuration.SetValue(SettingNames.DEVICES_SCALE, scaleTypes.MettlerToledo);
                db.Services.Configuration.SetValue(SettingNames.DEVICES_SCALEPORT, pty.KioskEnd);
                var scale = Scale.Factory(db.Services.Configuration, new DeviceService());
                Assert.IsType<MettlerToledo>(scale);
                var change = new TaskCompletionSource<decimal>();
                var reading = new TaskCompletionSource<bool>();
                // `TrySetResult` keeps the first weight; later events, which repeat while the
                // scale keeps reading, are ignored without throwing.
                scale.WeightChange += (s, weight) => change.TrySetResult(weight);
                scale.WeightReading += (s, e) => reading.TrySetResult(true);
                // The reading interval is set before `Start`.
                scale.SetReadingInterval(300);
                scale.Start();

                // The weight is changed only after the scale has started, so it arrives as a
                // change from what was read before.
                standIn.Weight = 1.25m;
                Assert.True(change.Task.Wait(10000));
                Assert.Equal(1.25m, change.Task.Result);
                Assert.True(reading.Task.Wait(10000));
                scale.Stop();
                standIn.Stop();
            }
        }

        [Fact]
        public void TheSensorBoardGivesItsProbesWithTheirOffsetsAndItsDoor()
        {
            using (var db = new TempDatabase())
            using (var pty = new PtyPair())
            {
                var standIn = new SensorBoardDevice(pty.DeviceEnd);
                // The stub's state is set before it starts, so the first poll already sees it;
                // probe 3 is never set.
                standIn.SetTemperature(1, 4.5m);
                standIn.SetTemperature(2, -2.3m);
                standIn.DoorOpen = true;
                standIn.Start();
                db.Services.Configuration.SetValue(SettingNames.DEVICES_SENSORBOARD, sensorBoardTypes.VE1015234);
                db.Services.Configuration.SetValue(SettingNames.DEVICES_SENSORBOARDPORT, pty.KioskEnd);
                var devices = new DeviceService();
                devices.AddDevice(SensorBoard.Factory(db.Services.Configuration, devices));
                devices.StartAll();
                var board = (VE1015234)devices.GetDevice<ISensorBoard>();

                // Probe 1 reads 4.5 and its offset of 0.5 gives 5.0. Probe 2 reads −2.3 with no
                // offset. Probe 3 has no reading, so it comes back null.
                var offsets = new Dictionary<int, decimal?> { { 1, 0.5m }, { 2, 0m }, { 3, 0m }, { 4, 0m }, { 5, 0m } };
                Assert.True(SpinWait.SpinUntil(() => board.GetTemperatures(offsets)[1] == 5.0m, 10000));
                var temperatures = board.GetTemperatures(offsets);
                Assert.Equal(-2.3m, temperatures[2]);
                Assert.Null(temperatures[3]);
                // The stub's `DoorOpen = true` reads back as `CurrentDoorState` false, and false
                // reads back as true.
                Assert.False(board.CurrentDoorState);

                standIn.DoorOpen = false;
                Assert.True(SpinWait.SpinUntil(() => board.CurrentDoorState, 10000));
                devices.StopAll();

                // Started again, the board is polled again.
                standIn.SetTemperature(1, 6.5m);
                // After `StopAll` and `StartAll`, polling resumes: 6.5 plus the 0.5 offset gives
                // 7.0.
                devices.StartAll();
                Assert.True(SpinWait.SpinUntil(() => board.GetTemperatures(offsets)[1] == 7.0m, 10000));
                devices.StopAll();
                standIn.Stop();
            }
        }

        [Fact]
        public void TheControllerAnswersStatusPriceAndSellAndItsSellVends()
        {
            using (var db = new TempDatabase())
            using (var pty = new PtyPair())
            {
                var standIn = new UcbDevice(pty.DeviceEnd);
                // Selection "12" costs 125 with 3 in stock; the `Price` reply gives it as 1.25,
                // and the credit of 150 covers it.
                standIn.SetSelection("12", 125, 3);
                standIn.Credit = 150;
                standIn.Start();
                db.Services.Configuration.SetValue(SettingNames.DEVICES_UCBPORT, pty.KioskEnd);
                var ucb = UCB.Factory(db.Services.Configuration, new DeviceService());
                Assert.IsType<VEUcb>(ucb);
                ucb.Start();

                var status = new Status();
                Assert.True(Submit(ucb, status));
                Assert.Equal(UcbMachineStatus.READY, status.result.Status);

                var price = new Price(new object[] { "12" });
                Assert.True(Submit(ucb, price));
                Assert.Equal(1.25m, price.result.Amount);

                var sell = new Sell(new object[] { "12" });
                Assert.True(Submit(ucb, sell));
                Assert.Equal(UcbMachineStatus.SELECTION_OK, sell.result.Status);
                // The sale leaves 2 of the 3 in stock, which shows the controller vended.
                Assert.Equal(2, standIn.GetStock("12"));

                ucb.Stop();
                standIn.Stop();
            }
        }

        /// <summary>
        /// The handler is attached before the command is submitted, so a fast completion is not
        /// missed. The method returns false on a 15-second timeout or when the command reports
        /// failure, and `&amp;&amp;` keeps it from reading `Result` when the wait timed out.
        /// </summary>
        private static bool Submit(IUcb ucb, Service.Device.Helpers.iSerialCommand command)
        {
            var done = new TaskCompletionSource<bool>();
            command.CommandComplete += (s, ok) => done.TrySetResult(ok);
            ucb.SubmitCommand(command);
            return done.Task.Wait(15000) && done.Task.Result;
        }
    }

    /// <summary>
    /// The name must match the `Collection` attribute on `SerialDeviceTests` for the test class to
    /// join this collection.
    /// </summary>
    [CollectionDefinition("SerialDevices", DisableParallelization = true)]
    public class SerialDevicesCollection
    {
    }
}
