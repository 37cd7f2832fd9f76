// Stand-in for the VE1015234 sensor board (Service.Device.VE1015234), for tests and trials.
using System;

namespace Stubs.Devices
{
    /// <summary>
    /// Answers each poll byte 0x41 with the board's 13-byte frame: 0x02; five big-endian UInt16
    /// readings, (temperature + 10) * 10, or 0xFFFF for a missing probe; a status byte whose bit 0
    /// is set while the door is open and clear while it is closed (VE1015234 then reads
    /// CurrentDoorState true); 0x03. The frame goes out in one write.
    /// </summary>
    public class SensorBoardDevice : SerialDevice
    {
        /// <summary>
        /// Number of temperature probes, numbered 1 to 5 as VE1015234 numbers them.
        /// </summary>
        public const int Probes = 5;

        private readonly object sync = new object();
        private readonly decimal?[] temperatures = new decimal?[Probes];
        private bool doorOpen;

        /// <summary>
        /// Creates the board on the device end of a pty pair, e.g. /tmp/kiosk-sensorboard-device.
        /// All probes start missing and the door closed.
        /// </summary>
        public SensorBoardDevice(string path) : base(path, 8)
        {
        }

        /// <summary>
        /// True while the door is open (status bit 0 set).
        /// </summary>
        public bool DoorOpen
        {
            get { lock (sync) { return doorOpen; } }
            set { lock (sync) { doorOpen = value; } }
        }

        /// <summary>
        /// Sets probe 1–5 to a temperature (tenths are kept; -10 to 6543.4) or to null for a
        /// missing probe.
        /// </summary>
        public void SetTemperature(int probe, decimal? value)
        {
            CheckProbe(probe);
            if (value.HasValue && (value.Value < -10m || value.Value > 6543.4m))
            {
                throw new ArgumentOutOfRangeException(nameof(value), "The board reports -10 to 6543.4");
            }

            lock (sync)
            {
                temperatures[probe - 1] = value;
            }
        }

        /// <summary>
        /// The temperature of probe 1–5, or null for a missing probe.
        /// </summary>
        public decimal? GetTemperature(int probe)
        {
            CheckProbe(probe);
            lock (sync)
            {
                return temperatures[probe - 1];
            }
        }

        /// <summary>
        /// The frame answered to one poll.
        /// </summary>
        public byte[] Frame()
        {
            var frame = new byte[13];
            frame[0] = 0x02;
            lock (sync)
            {
                for (int i = 0; i < Probes; i++)
                {
                    ushort reading = temperatures[i].HasValue
                        ? (ushort)decimal.Round((temperatures[i].Value + 10m) * 10m, MidpointRounding.AwayFromZero)
                        : ushort.MaxValue;
                    frame[1 + i * 2] = (byte)(reading >> 8);
                    frame[2 + i * 2] = (byte)(reading & 0xFF);
                }
                frame[11] = (byte)(doorOpen ? 0x01 : 0x00);
            }
            frame[12] = 0x03;
            return frame;
        }

        /// <inheritdoc/>
        protected override void Received(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (data[i] == 0x41)
                {
                    Reply("poll 0x41", Frame());
                }
            }
        }

        private static void CheckProbe(int probe)
        {
            if (probe < 1 || probe > Probes)
            {
                throw new ArgumentOutOfRangeException(nameof(probe), "Probes are numbered 1 to 5");
            }
        }
    }
}
