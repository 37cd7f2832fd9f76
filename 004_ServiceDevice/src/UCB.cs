/*
 * MockUcb satisfies the IUcb contract without a device: commands are ignored, Status always
 * reports true, and the command accessors return null or 0. UCB.Factory builds a VEUcb on the
 * configured port when that setting is non-empty, and a MockUcb otherwise. If the VEUcb
 * constructor throws, a device alert is logged through the logger named ucbLog and the mock is
 * returned.
 */
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using Service.Device.Helpers;
using System;

namespace Service.Device
{
    public class MockUcb : DeviceAbstract, IUcb
    {
        public bool Etx { get; set; }
        public event EventHandler<bool> CommandComplete;

        public void SubmitCommand(iSerialCommand command)
        {
        }

        public override void Start()
        {
        }

        public override bool Status()
        {
            // Always true, so the mock reports as running even though no device is attached.
            return true;
        }

        public override void Stop()
        {
        }

        void IUcb.AddRunnerCommand(string name, RunnerCommand command)
        {
        }

        void IUcb.setCommandDelay(int commandDelayMs)
        {
        }

        public void Initialize()
        {
        }

        public byte[] GetCommand()
        {
            return null;
        }

        public byte[] GetAcknowledgement()
        {
            return null;
        }

        public byte[] GetResponse()
        {
            return null;
        }

        public void SetResponse(byte[] response)
        {
        }

        public int GetTimeout()
        {
            return 0;
        }

        public void Complete(bool success)
        {
        }

    }
    public static class UCB
    {
        /// <summary>
        /// Uses the logger named "ucbLog" rather than a per-class logger, so factory messages go
        /// wherever that name is routed.
        /// </summary>
        private static readonly NLog.Logger ucbLogger = NLog.LogManager.GetLogger("ucbLog");

        private const string serviceName = "UCB";

        public static IUcb Factory(IConfigurationService configurationService, IDeviceService deviceService)
        {
            IUcb ucb;
            var ucbPort = configurationService.GetValue(SettingNames.DEVICES_UCBPORT);
            ucbLogger.Info($"UCB loading config, checking COM Port {ucbPort}");
            try
            {
                // Only emptiness is checked here. Whether the port exists is left to the VEUcb
                // constructor.
                if (!string.IsNullOrEmpty(ucbPort))
                    ucb = new VEUcb(ucbPort);

                else
                    ucb = new MockUcb();
                

            }
            catch (Exception e)
            {
                ucbLogger.Error(e, deviceService.CreateDeviceServiceAlert($"DeviceAlert", $"UCB failed to initialize"));
                ucb = new MockUcb();
            }
            return ucb;
        }
    }
}
