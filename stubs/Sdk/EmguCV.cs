// Stand-in for the Emgu CV SDK (the .NET wrapper of OpenCV): only the members the kiosk's
// EmguCapture uses, named as in Emgu CV 4 (VideoCapture, Mat, CvEnum.CapProp and the ToBitmap
// extension). No camera is reached through this stand-in: a VideoCapture never opens and
// QueryFrame gives no frame.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// Capture properties, numbered as in OpenCV.
    /// </summary>
    public enum CapProp
    {
        FrameWidth = 3,
        FrameHeight = 4,
    }
}

namespace Emgu.CV
{
    /// <summary>
    /// An image.
    /// </summary>
    public class Mat : IDisposable
    {
        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// True when the image holds no pixels.
        /// </summary>
        public bool IsEmpty
        {
            get { return Width == 0 || Height == 0; }
        }

        public Mat()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Conversion of a Mat to a System.Drawing bitmap.
    /// </summary>
    public static class BitmapExtension
    {
        public static Bitmap ToBitmap(this Mat mat)
        {
            return new Bitmap(mat.Width, mat.Height);
        }
    }

    /// <summary>
    /// Frames from a camera.
    /// </summary>
    public class VideoCapture : IDisposable
    {
        /// <summary>
        /// Opens camera camIndex (0 is the first).
        /// </summary>
        public VideoCapture(int camIndex = 0)
        {
        }

        /// <summary>
        /// True when the camera was opened.
        /// </summary>
        public bool IsOpened
        {
            get { return false; }
        }

        /// <summary>
        /// Sets a capture property; false when the camera does not take it.
        /// </summary>
        public bool Set(CapProp property, double value)
        {
            return false;
        }

        /// <summary>
        /// Waits for the next frame and returns it; null when there is none.
        /// </summary>
        public Mat QueryFrame()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
