// Stand-in for the Mettler Toledo scale (Service.Device.MettlerToledo), for tests and trials.
using System.Globalization;
using System.Text;

namespace Stubs.Devices
{
    /// <summary>
    /// Answers each weight request 'W' (0x57) with STX, the current weight as ASCII decimal
    /// (invariant culture, at least two decimals, e.g. "1.25") and CR, in one write, as
    /// ReadWeightCommand expects. Other bytes are ignored. 7 data bits, as the kiosk opens it.
    /// </summary>
    public class ScaleDevice : SerialDevice
    {
        private readonly object sync = new object();
        private decimal weight;

        /// <summary>
        /// Creates the scale on the device end of a pty pair, e.g. /tmp/kiosk-scale-device.
        /// </summary>
        public ScaleDevice(string path) : base(path, 7)
        {
        }

        /// <summary>
        /// The weight answered to each 'W'; 0 at the start.
        /// </summary>
        public decimal Weight
        {
            get { lock (sync) { return weight; } }
            set { lock (sync) { weight = value; } }
        }

        /// <summary>
        /// The reply to one 'W': STX, the weight, CR. The class reads a '.' right after STX as
        /// the scale's error reply, so a weight is always written with a leading digit.
        /// </summary>
        public byte[] WeightFrame()
        {
            var text = Weight.ToString("0.00##", CultureInfo.InvariantCulture);
            return Encoding.ASCII.GetBytes("\u0002" + text + "\r");
        }

        /// <inheritdoc/>
        protected override void Received(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (data[i] == (byte)'W')
                {
                    Reply("W", WeightFrame());
                }
            }
        }
    }
}
