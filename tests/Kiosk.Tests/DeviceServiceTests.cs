using Service.Configuration.Enums;
using Service.Device;
using System;
using System.Collections.Generic;
using Xunit;

namespace Kiosk.Tests
{
    public class DeviceServiceTests
    {
        private class FailingDevice : DeviceAbstract
        {
            public override event EventHandler<DeviceAlertArgs> DeviceAlert;

            public override void Start()
            {
                DeviceAlert?.Invoke(this, new DeviceAlertArgs("Failing", "starting"));
                throw new InvalidOperationException("no device");
            }
        }

        [Fact]
        public void OneFailingDeviceStopsNoOtherAndItsAlertsArePassedOn()
        {
            var service = new DeviceService();
            var alerts = new List<string>();
            bool started = false;
            service.DeviceServiceAlert += (s, e) => alerts.Add(e.Subject);
            service.ServiceStarted += (s, e) => started = true;
            var scale = new MockScale();
            service.AddDevice(new FailingDevice());
            service.AddDevice(scale);

            service.StartAll();
            Assert.True(started);
            Assert.Equal(new[] { "Failing", "DeviceAlert" }, alerts);
            Assert.Same(scale, service.GetDevice<IScale>());
            Assert.Null(service.GetDevice<IUcb>());
            Assert.Equal("Subject - Body", service.CreateDeviceServiceAlert("Subject", "Body"));

            service.RemoveAll();
            Assert.Null(service.GetDevice<IScale>());
            Assert.Empty(DeviceService.FindPnPDevice("DeviceID", @"USB\VID_FFFF&PID_FFFF"));
        }

        [Fact]
        public void FactoriesGiveTheMockWithNoSettingAndOnAnUnusableDevice()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                var service = new DeviceService();
                var alerts = new List<string>();
                service.DeviceServiceAlert += (s, e) => alerts.Add(e.Body);

                Assert.IsType<MockBillValidator>(BillValidator.Factory(config, service));
                Assert.IsType<MockRfidReader>(RfidReader.Factory(config, service));
                Assert.IsType<MockScale>(Scale.Factory(config, service));
                Assert.IsType<MockSensorBoard>(SensorBoard.Factory(config, service));
                Assert.IsType<MockNayaxTerminal>(NayaxTerminal.Factory(config, service));
                Assert.IsType<MockUcb>(UCB.Factory(config, service));
                Assert.Empty(alerts);

                config.SetValue(SettingNames.DEVICES_SCALE, scaleTypes.MettlerToledo);
                config.SetValue(SettingNames.DEVICES_SCALEPORT, "/nonexistent/port");
                config.SetValue(SettingNames.DEVICES_SENSORBOARD, "Unknown");
                Assert.IsType<MockScale>(Scale.Factory(config, service));
                Assert.IsType<MockSensorBoard>(SensorBoard.Factory(config, service));
                Assert.Single(alerts);
            }
        }
    }
}
