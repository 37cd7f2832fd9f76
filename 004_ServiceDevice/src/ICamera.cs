/*
 * A device that raises FrameChanged with each new frame as a Bitmap.
 */
using Emgu.CV;
using NLog;
using System;
using System.Drawing;

namespace Service.Device
{
    public interface ICamera : IDevice
    {
        event EventHandler<Bitmap> FrameChanged;
    }
}
