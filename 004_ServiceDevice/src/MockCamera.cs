using System;
using System.Drawing;

namespace Service.Device
{
    /// <summary>
    /// Camera used when no camera can be set up: it never raises FrameChanged.
    /// </summary>
    public class MockCamera : DeviceAbstract, ICamera
    {
        /// <summary>
        /// Never raised by the mock.
        /// </summary>
        public event EventHandler<Bitmap> FrameChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public MockCamera()
        {
        }

        #region DeviceDefaults

        /// <summary>
        /// Nothing to start.
        /// </summary>
        public override void Start()
        {
        }

        /// <summary>
        /// Nothing to stop.
        /// </summary>
        public override void Stop()
        {
        }

        /// <summary>
        /// Always reports working, as the other mocks do.
        /// </summary>
        public override bool Status()
        {
            return true;
        }

        #endregion DeviceDefaults
    }
}
