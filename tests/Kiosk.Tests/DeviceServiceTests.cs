/*
 * Checks DeviceService and the device factories through their public members only. The first test
 * adds a device whose Start raises one alert and then throws, next to a mock scale, and expects
 * StartAll to still report the service started and to pass both alerts on in order. The factory
 * tests run on a fresh TempDatabase and expect a mock device whenever a setting is missing or
 * unusable. The camera test then points KIOSK_CAMERA_FRAMES at a folder holding one image and
 * expects frames at the configured size, not at the image's size.
 */
using Service.Configuration.Enums;
using Service.Device;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Kiosk.Tests
{
    public class DeviceServiceTests
    {
        /// <summary>
        /// A device that raises one alert and then throws from Start. It lets the first test see
        /// whether StartAll goes on past a failing device and whether alerts raised before the
        /// throw still reach the service's subscribers.
        /// </summary>
        private class FailingDevice : DeviceAbstract
        {
            public override event EventHandler<DeviceAlertArgs> DeviceAlert;

            public override void Start()
            {
                // The alert is raised before the throw, so it is the first entry the test expects
                // in alerts.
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

            // StartAll has to get past the throw: the asserts need ServiceStarted raised and a
            // second alert, with subject DeviceAlert, following the device's own one.
            service.StartAll();
            Assert.True(started);
            Assert.Equal(new[] { "Failing", "DeviceAlert" }, alerts);
            Assert.Same(scale, service.GetDevice<IScale>());
            Assert.Null(service.GetDevice<IUcb>());
            // The alert text is expected as the subject and body joined by " - ".
            Assert.Equal("Subject - Body", service.CreateDeviceServiceAlert("Subject", "Body"));

            service.RemoveAll();
            Assert.Null(service.GetDevice<IScale>());
            // No attached device is expected to match this device id, so the search comes back
            // empty.
            Assert.Empty(DeviceService.FindPnPDevice("DeviceID", @"USB\VID_FFFF&PID_FFFF"));
        }

        [Fact]
        public void FactoriesGiveTheMockWithNoSettingAndOnAnUnusableDevice()
        {
            // A new database holds no device settings, so each factory is expected to return its
            // mock and raise no alert.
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

                // A real scale type on a port that does not exist, and a sensor board type the
                // factory does not know. Both factories still return mocks, but only one alert is
                // expected across the two calls.
                config.SetValue(SettingNames.DEVICES_SCALE, scaleTypes.MettlerToledo);
                config.SetValue(SettingNames.DEVICES_SCALEPORT, "/nonexistent/port");
                config.SetValue(SettingNames.DEVICES_SENSORBOARD, "Unknown");
                Assert.IsType<MockScale>(Scale.Factory(config, service));
                Assert.IsType<MockSensorBoard>(SensorBoard.Factory(config, service));
                Assert.Single(alerts);
            }
        }

        [Fact]
        public void TheCameraDeliversFramesAtItsSizeAndWithoutOneTheFactoryTakesTheMock()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                var service = new DeviceService();
                // A random folder name keeps runs apart. While the folder does not exist, the
                // camera factory is expected to return MockCamera.
                string frames = Path.Combine(Path.GetTempPath(), "kiosk-frames-" + Path.GetRandomFileName());
                Environment.SetEnvironmentVariable("KIOSK_CAMERA_FRAMES", frames);
                Assert.IsType<MockCamera>(Camera.Factory(config, service));

                Directory.CreateDirectory(frames);
                // The image is 32x16 while the settings ask for 64x48, so the final assert shows
                // frames are delivered at the configured size.
                using (var image = new Bitmap(32, 16))
                {
                    image.Save(Path.Combine(frames, "frame.png"));
                }
                config.SetValue(SettingNames.DEVICES_CAMERAWIDTH, 64);
                config.SetValue(SettingNames.DEVICES_CAMERAHEIGHT, 48);
                var camera = Camera.Factory(config, service);
                Assert.IsType<EmguCapture>(camera);
                var frame = new TaskCompletionSource<Size>();
                // FrameChanged can fire more than once; TrySetResult keeps only the first size and
                // ignores the later ones.
                camera.FrameChanged += (s, bitmap) => frame.TrySetResult(bitmap.Size);
                camera.Start();
                // The test waits up to five seconds for the first frame.
                Assert.True(frame.Task.Wait(5000));
                camera.Stop();
                // The variable and the folder are removed before the size assert, so a failing
                // size assert does not skip this cleanup.
                Environment.SetEnvironmentVariable("KIOSK_CAMERA_FRAMES", null);
                Directory.Delete(frames, true);
                Assert.Equal(new Size(64, 48), frame.Task.Result);
            }
        }
    }
}
